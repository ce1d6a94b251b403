// Stand-in for the RSG C# promises library (RSG.Promise): written from this game's callers.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// A promise without a value. Handlers added after settling run at once; settling twice is ignored.
    /// </summary>
    public class Promise : IPromise
    {
        private readonly object _lock = new object();
        private List<Action> _handlers = new List<Action>();
        private volatile PromiseState _state;
        private Exception _error;

        public Promise()
        {
        }

        public Promise(Action<Action, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception e)
            {
                Reject(e);
            }
        }

        public PromiseState CurState => _state;

        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception error)
        {
            var promise = new Promise();
            promise.Reject(error);
            return promise;
        }

        public void Resolve()
        {
            Settle(PromiseState.Resolved, null);
        }

        public void Reject(Exception error)
        {
            Settle(PromiseState.Rejected, error);
        }

        public IPromise Then(Action onResolved)
        {
            var next = new Promise();
            Done(() => { onResolved(); next.Resolve(); }, next.Reject, next.Reject);
            return next;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            var next = new Promise();
            Done(() => onResolved().Then(next.Resolve).Catch(next.Reject), next.Reject, next.Reject);
            return next;
        }

        public IPromise<T> Then<T>(Func<IPromise<T>> onResolved)
        {
            var next = new Promise<T>();
            Done(() => onResolved().Then(next.Resolve).Catch(next.Reject), next.Reject, next.Reject);
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Done(next.Resolve, e => { onRejected(e); next.Resolve(); }, next.Reject);
            return next;
        }

        private void Settle(PromiseState state, Exception error)
        {
            List<Action> handlers;
            lock (_lock)
            {
                // A second Resolve or Reject is dropped silently here, whereas RSG's Promise
                // throws a PromiseStateException when a promise that has already settled is
                // settled again.
                if (_state != PromiseState.Pending)
                {
                    return;
                }
                _error = error;
                _state = state;
                handlers = _handlers;
                _handlers = null;
            }
            foreach (var handler in handlers)
            {
                handler();
            }
        }

        /// <summary>Runs onResolved or onRejected once settled; an exception from either goes to fail.</summary>
        private void Done(Action onResolved, Action<Exception> onRejected, Action<Exception> fail)
        {
            Action handler = () =>
            {
                try
                {
                    if (_state == PromiseState.Resolved)
                    {
                        onResolved();
                    }
                    else
                    {
                        onRejected(_error);
                    }
                }
                catch (Exception e)
                {
                    fail(e);
                }
            };
            lock (_lock)
            {
                if (_state == PromiseState.Pending)
                {
                    _handlers.Add(handler);
                    return;
                }
            }
            handler();
        }
    }
}
