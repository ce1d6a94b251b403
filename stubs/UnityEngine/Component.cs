// Stand-in for the Unity engine (UnityEngine.Component): written from this game's callers.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>
        /// A copy for Instantiate: the fields are copied, the engine's own state is not.
        /// </summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            var copy = (Component) ShallowCopy();
            copy.gameObject = owner;
            copy.destroyed = false;
            return copy;
        }
    }
}
