// Stands in for UnityEngine.GameObject: active state, tag, components, lookups over the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;
        [NonSerialized] RectTransform rectTransform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, even outside any UI, whereas Unity gives a
            // plain Transform unless a RectTransform is asked for.
            rectTransform = new RectTransform();
            Attach(rectTransform);
            if (inScene)
                Host.AddRoot(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = rectTransform.parent;
                return activeSelfValue && (ReferenceEquals(p, null) || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>True when the object's root is a root of the scene (registered prefabs are not).</summary>
        internal bool inScene
        {
            get
            {
                Transform t = rectTransform;
                while (!ReferenceEquals(t.parent, null))
                    t = t.parent;
                return Host.roots.Contains(t.gameObject);
            }
        }

        /// <summary>Deactivating stops the coroutines below; activating wakes (Awake) behaviours not yet awake.</summary>
        public void SetActive(bool value)
        {
            // No OnDisable is called on deactivation here, unlike Unity.
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            if (value)
                AwakeTree();
            else
                foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
                    mb.StopAllCoroutines();
        }

        /// <summary>
        /// Any string is simply compared, unlike Unity, which reports an error for a tag that is
        /// not defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        internal void RemoveComponent(Component c)
        {
            components.Remove(c);
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
                mb.StopAllCoroutines();
        }

        internal void DestroyTree()
        {
            Transform p = rectTransform.parent;
            if (!ReferenceEquals(p, null))
                p.children.Remove(rectTransform);
            else
                Host.roots.Remove(this);
            rectTransform.parentValue = null;
            MarkDestroyed();
        }

        void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                    mb.StopAllCoroutines();
            }
            foreach (Transform child in rectTransform.children)
                child.gameObject.MarkDestroyed();
        }

        /// <summary>Calls Awake once on each behaviour of this tree that is active in the scene.</summary>
        internal void AwakeTree()
        {
            if (!activeInHierarchy || !inScene)
                return;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                    mb.WakeUp();
            }
            foreach (Transform child in rectTransform.children.ToArray())
                child.gameObject.AwakeTree();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            c.OnAdded();
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null) && activeInHierarchy && inScene)
                mb.WakeUp();
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Tree(includeInactive))
            {
                Component c = go.GetComponent(typeof(T));
                if (!ReferenceEquals(c, null))
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Tree(includeInactive))
                foreach (Component c in go.components)
                    if (c is T)
                        found.Add((T)(object)c);
            return found.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive descendants are skipped unless asked for.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            // This object is always yielded and children are skipped only on their own activeSelf,
            // so an inactive starting object is still searched; Unity skips it unless
            // includeInactive is true.
            yield return this;
            foreach (Transform child in rectTransform.children.ToArray())
            {
                if (!includeInactive && !child.gameObject.activeSelf)
                    continue;
                foreach (GameObject go in child.gameObject.Tree(includeInactive))
                    yield return go;
            }
        }

        /// <summary>The first active object in the scene with that name.</summary>
        public static GameObject Find(string name)
        {
            // A name containing '/' is compared as a whole, whereas Unity reads it as a path.
            foreach (GameObject go in Host.AllObjects(false))
                if (go.name == name)
                    return go;
            return null;
        }

        /// <summary>
        /// An undefined tag just yields an empty array here; Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Host.AllObjects(false))
                if (go.tag == tag)
                    found.Add(go);
            return found.ToArray();
        }
    }
}
