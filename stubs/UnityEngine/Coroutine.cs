// Stand-in for the Unity engine (UnityEngine.Coroutine): a routine stepped once a frame by the
// player loop; nested enumerators (WaitUntil among them) run inside it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        internal bool Done => _stack.Count == 0;

        /// <summary>
        /// Runs to the next yield that waits a frame: null, a waiting nested enumerator, or another
        /// running coroutine.
        /// </summary>
        internal void Step()
        {
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    _stack.Clear();
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                if (top.Current is Coroutine other && !other.Done)
                {
                    _stack.Push(WaitFor(other));
                }
                return;
            }
        }

        private static IEnumerator WaitFor(Coroutine other)
        {
            while (!other.Done && Engine.Coroutines.Contains(other))
            {
                yield return null;
            }
        }
    }
}
