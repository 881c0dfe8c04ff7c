// Stand-in for the Unity engine: a tiny physics step (moved and integrated bodies, sphere overlaps). Not the engine; enough for the game's scripts to run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        private bool moving;
        private Vector3 moveTarget;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>
        /// Applied at the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            moving = true;
            moveTarget = position;
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Mass is ignored, as if every body weighed 1. Unity divides Force and Impulse by the
            // body's mass, but here Force acts exactly like Acceleration and Impulse exactly like
            // VelocityChange.
            velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }

        internal void Step(float dt)
        {
            transform.position += velocity * dt;
            if (moving)
            {
                transform.position = moveTarget;
                moving = false;
            }
        }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }

        internal Collision(Collider other)
        {
            collider = other;
        }
    }

    internal static class PhysicsStep
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter or OnCollisionEnter to both sides of every pair of
        /// sphere colliders that began to overlap.
        /// </summary>
        internal static void Run(float dt)
        {
            // Only enabled sphere colliders are tested, and only the Enter messages are sent.
            // Unity also handles its other collider shapes, sends Stay and Exit messages, and
            // pushes solid bodies apart, none of which happens here.
            List<SphereCollider> spheres = new List<SphereCollider>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components.ToArray())
                {
                    Rigidbody body = c as Rigidbody;
                    if (body != null)
                        body.Step(dt);
                    SphereCollider sphere = c as SphereCollider;
                    if (sphere != null && sphere.enabled)
                        spheres.Add(sphere);
                }
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < spheres.Count; i++)
            {
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    SphereCollider a = spheres[i];
                    SphereCollider b = spheres[j];
                    if (a.gameObject == b.gameObject || (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null))
                        continue;
                    if (Vector3.Distance(a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius)
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                        entered.Add((a, b));
                }
            }
            touching = now;

            foreach ((Collider a, Collider b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    EngineHost.SendToObject(a.gameObject, "OnTriggerEnter", b);
                    EngineHost.SendToObject(b.gameObject, "OnTriggerEnter", a);
                }
                else
                {
                    EngineHost.SendToObject(a.gameObject, "OnCollisionEnter", new Collision(b));
                    EngineHost.SendToObject(b.gameObject, "OnCollisionEnter", new Collision(a));
                }
            }
        }
    }
}
