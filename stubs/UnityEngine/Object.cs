// Stands in for UnityEngine.Object: names, the "destroyed is null" test, Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objName = string.Empty;

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return Alive(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(b, null))
                return !Alive(a);
            if (ReferenceEquals(a, null))
                return !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Unity's Equals uses the same test as ==, so a destroyed object's Equals(null) is true
        /// there. Here a destroyed object never Equals null.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destruction takes effect at once: the object reads as null before Destroy returns. Unity
        /// waits until after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj))
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.DestroyTree();
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                c.gameObject.RemoveComponent(c);
                return;
            }
            obj.destroyed = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Host.AllObjects(false))
            {
                Component c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        /// <summary>Clones a GameObject (components and children) or a component's GameObject; the clone is a root of the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (!Alive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            Component comp = original as Component;
            if (source == null && comp != null)
                source = comp.gameObject;
            if (source == null)
                return (T)(Object)CloneLeaf(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";
            Host.AddRoot(clone);
            clone.AwakeTree();
            if (comp != null)
                return (T)map[comp];
            return (T)(Object)clone;
        }

        static Object CloneLeaf(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.tag = source.tag;
            clone.activeSelfValue = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = CloneTree(source.transform.GetChild(i).gameObject, map);
                child.transform.SetParentRaw(clone.transform);
            }
            return clone;
        }

        // Copies serialized state (fields not marked NonSerialized); references into the cloned tree are remapped.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every instance field is copied, private ones too, unless it is NonSerialized
                    // or readonly. Unity's Instantiate copies only public or SerializeField fields
                    // of serializable types.
                    if (f.IsNotSerialized || f.IsInitOnly)
                        continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
                return null;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            // Each clone gets a new, empty event, so all listeners are dropped. Unity keeps the
            // persistent listeners.
            if (value is Events.UnityEventBase)
                return Activator.CreateInstance(value.GetType());
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            // Anything else, such as a dictionary or a plain class instance, is shared with the
            // original. Unity gives the clone its own copy of serializable classes.
            return value;
        }

        class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
