// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): written from this game's callers.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        /// <summary>
        /// There is no check for an inactive object here; Unity refuses to start a coroutine then.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            Engine.Coroutines.RemoveAll(c => ReferenceEquals(c.Owner, this));
        }

        internal override Component CloneFor(GameObject owner)
        {
            var copy = (MonoBehaviour) base.CloneFor(owner);
            copy.awoken = false;
            copy.onEnableCalled = false;
            copy.started = false;
            return copy;
        }
    }
}
