// Stands in for Unity's Component, Behaviour, Transform, RectTransform, Animator and RuntimeAnimatorController.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectValue;

        public GameObject gameObject
        {
            get { return gameObjectValue; }
        }

        public Transform transform
        {
            get { return gameObjectValue.transform; }
        }

        public override string name
        {
            get { return gameObjectValue.name; }
            set { gameObjectValue.name = value; }
        }

        public string tag
        {
            get { return gameObjectValue.tag; }
            set { gameObjectValue.tag = value; }
        }

        /// <summary>Called once when added with AddComponent (not when cloned): builds the default parts.</summary>
        internal virtual void OnAdded()
        {
        }

        public Component GetComponent(Type type)
        {
            return gameObjectValue.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return gameObjectValue.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObjectValue.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>Keeps the parent and the children; positions are local, world position adds the parents' (no rotation or scale).</summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentValue;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Vector3 position
        {
            get { return ReferenceEquals(parentValue, null) ? localPosition : parentValue.position + localPosition; }
            set { localPosition = ReferenceEquals(parentValue, null) ? value : value - parentValue.position; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasInScene = gameObject.inScene;
            SetParentRaw(parent);
            if (worldPositionStays)
                position = world;
            if (!wasInScene)
                gameObject.AwakeTree();
        }

        internal void SetParentRaw(Transform parent)
        {
            if (!ReferenceEquals(parentValue, null))
                parentValue.children.Remove(this);
            else
                Host.roots.Remove(gameObject);
            parentValue = parent;
            if (!ReferenceEquals(parent, null))
                parent.children.Add(this);
            else
                Host.AddRoot(gameObject);
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found; Unity also takes a
        /// slash-separated path such as a/b to reach deeper descendants.
        /// </summary>
        public Transform Find(string name)
        {
            foreach (Transform child in children)
                if (child.name == name)
                    return child;
            return null;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>
        /// There are no anchors or pivot in this stub, so anchoredPosition is simply
        /// localPosition's x and y, whereas in Unity it is measured from the anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>No animation runs; the state last asked for with Play stays readable.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        /// <summary>Stand-in only: the state name last given to Play.</summary>
        public string playingState = string.Empty;

        public void Play(string stateName)
        {
            playingState = stateName;
        }
    }
}
