// Stand-in for the Unity engine (UnityEngine.GameObject): written from this game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Finds components by walking a plain list that starts with the transform; tags are free
    /// strings here, with no list of defined tags.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool active = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.Objects.Add(this);
        }

        public Transform transform { get; internal set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// In the scene: neither destroyed nor part of a prefab (an object made by Engine.Prefab).
        /// </summary>
        internal bool InScene
        {
            get
            {
                var root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !destroyed && !root.gameObject.isPrefab;
            }
        }

        internal bool Live => InScene && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            var wasLive = Live;
            active = value;
            Engine.LiveChanged(this, wasLive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component) Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform newTransform)
            {
                transform.MoveTo(newTransform);
                components[components.IndexOf(transform)] = newTransform;
                transform = newTransform;
                return newTransform;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour && Live)
            {
                Engine.Wake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Depth first over this object and its active children, as the engine does.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.Objects)
            {
                if (go.Live && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
