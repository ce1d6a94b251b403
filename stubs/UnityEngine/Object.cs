// Stand-in for the Unity engine (UnityEngine.Object): written from this game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            var aNull = ReferenceEquals(a, null) || a.destroyed;
            var bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gives the short type name, where Unity writes the full one, such as
        /// UnityEngine.GameObject.
        /// </summary>
        public override string ToString()
        {
            return $"{name} ({GetType().Name})";
        }

        internal Object ShallowCopy()
        {
            return (Object) MemberwiseClone();
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Scenes are never unloaded by the stand-in, so every object already persists.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in new List<GameObject>(Engine.Objects))
            {
                if (!go.InScene || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var component in go.components)
                {
                    if (component is T found)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
