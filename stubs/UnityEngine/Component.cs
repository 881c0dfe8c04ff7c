// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour with their messages and coroutines. Not the engine; enough for the game's scripts to run.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public Renderer renderer { get { return owner.renderer; } }
        public Collider collider { get { return owner.collider; } }
        public Camera camera { get { return owner.camera; } }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() where T : Component { return owner.GetComponentInParent<T>(); }

        /// <summary>
        /// Called once a frame, after LateUpdate, for components on active objects in the scene.
        /// </summary>
        internal virtual void OnEngineFrame() { }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                MonoBehaviour script = this as MonoBehaviour;
                if (script != null)
                    script.Refresh();
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int startFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool live;
        [NonSerialized] internal bool started;

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable as the object's state in the scene asks for them.
        /// </summary>
        internal void Refresh()
        {
            if (destroyed || owner == null || !owner.inScene || !owner.activeInHierarchy)
            {
                if (live)
                {
                    live = false;
                    EngineHost.Send(this, "OnDisable");
                }
                StopAllCoroutines();
                return;
            }
            if (!awoken)
            {
                awoken = true;
                EngineHost.Send(this, "Awake");
            }
            bool want = enabled && owner.activeInHierarchy && !destroyed;
            if (want && !live)
            {
                live = true;
                EngineHost.Send(this, "OnEnable");
            }
            else if (!want && live)
            {
                live = false;
                EngineHost.Send(this, "OnDisable");
            }
        }

        /// <summary>
        /// Runs the routine up to its first yield now, then resumes it each frame after Update.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine, startFrame = Time.frameCount };
            EngineHost.Step(c);
            if (!c.done)
                EngineHost.coroutines.Add(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.coroutines)
            {
                if (c.owner == (object)this)
                    c.done = true;
            }
        }
    }
}
