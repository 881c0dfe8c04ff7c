// Stand-in for the Unity engine: the base of everything the engine keeps, with Destroy, Instantiate and FindObjectOfType. Not the engine; enough for the game's scripts to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;
        public HideFlags hideFlags;

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null ? c.gameObject.name : objectName;
            }
            set
            {
                Component c = this as Component;
                if (c != null)
                    c.gameObject.name = value;
                else
                    objectName = value;
            }
        }

        // A destroyed object compares equal to null and reads false, as the engine's objects do.
        private static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o) || (o == null && destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
                EngineHost.destroyQueue.Add(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                Component c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Copies the GameObject with its children and its components' fields; references inside the copied
        /// hierarchy point at the copies, others (prefabs, assets) are left alone. The copy is awake at once.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            Component originalComponent = original as Component;
            GameObject source = originalComponent != null ? originalComponent.gameObject : (GameObject)original;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            copy.transform.localScale = source.transform.lossyScale;
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(copies))
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, copies);
            }
            if (EngineHost.playing)
                EngineHost.AddToScene(copy);
            return originalComponent != null ? copies[original] : copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name, false);
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            copy.activeFlag = source.activeFlag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                copies[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, copies);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
        {
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field declared between the component's type and Component is
                    // copied, private ones included, and only NonSerialized fields are skipped.
                    // Unity's Instantiate copies only serialized fields, so in Unity a private
                    // field without SerializeField keeps its initial value in the clone, while
                    // here it carries over from the original.
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(copy, Remap(f.GetValue(source), copies));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            Object o = value as Object;
            if ((object)o != null)
            {
                Object copy;
                return copies.TryGetValue(o, out copy) ? copy : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = (Array)array.Clone();
                for (int i = 0; i < arrayCopy.Length; i++)
                    arrayCopy.SetValue(Remap(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    listCopy.Add(Remap(item, copies));
                return listCopy;
            }
            // Any other value goes across as the same reference, so the original and the copy
            // share it. This covers instances of plain Serializable classes and dictionaries. In
            // Unity, a Serializable class is copied by value, giving the clone its own instance,
            // and dictionary fields are not copied at all.
            return value;
        }
    }
}
