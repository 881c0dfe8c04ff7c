// Stand-in for the Unity engine: Renderer, the base of everything drawn; nothing is drawn. Not the engine; enough for the game's scripts to run.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material m_Material;
        private bool ownMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set
            {
                m_Material = value;
                ownMaterial = false;
            }
        }

        /// <summary>
        /// This renderer's own copy of its material, made on first use.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material((Shader)null);
                    ownMaterial = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                ownMaterial = true;
            }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}
