// Stand-in for the RSG C# promises library (RSG.Promise): written from this game's callers.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// A promise of a value. Handlers added after settling run at once; settling twice is ignored.
    /// </summary>
    public class Promise<T> : IPromise<T>
    {
        private readonly object _lock = new object();
        private List<Action> _handlers = new List<Action>();
        private volatile PromiseState _state;
        private T _value;
        private Exception _error;

        public Promise()
        {
        }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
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

        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception error)
        {
            var promise = new Promise<T>();
            promise.Reject(error);
            return promise;
        }

        public void Resolve(T value)
        {
            Settle(PromiseState.Resolved, value, null);
        }

        public void Reject(Exception error)
        {
            Settle(PromiseState.Rejected, default(T), error);
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            var next = new Promise<T>();
            Done(v => { onResolved(v); next.Resolve(v); }, next.Reject, next.Reject);
            return next;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var next = new Promise();
            Done(v => onResolved(v).Then(next.Resolve).Catch(next.Reject), next.Reject, next.Reject);
            return next;
        }

        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved)
        {
            var next = new Promise<C>();
            Done(v => onResolved(v).Then(next.Resolve).Catch(next.Reject), next.Reject, next.Reject);
            return next;
        }

        public IPromise<C> Then<C>(Func<T, C> onResolved)
        {
            var next = new Promise<C>();
            Done(v => next.Resolve(onResolved(v)), next.Reject, next.Reject);
            return next;
        }

        /// <summary>Runs the handler on rejection and goes on resolved with default(T).</summary>
        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var next = new Promise<T>();
            Done(next.Resolve, e => { onRejected(e); next.Resolve(default(T)); }, next.Reject);
            return next;
        }

        /// <summary>Resolves with every result in order, or rejects on the first rejection.</summary>
        public IPromise<IEnumerable<C>> ThenAll<C>(Func<T, IEnumerable<IPromise<C>>> chain)
        {
            var next = new Promise<IEnumerable<C>>();
            Done(v =>
            {
                var promises = new List<IPromise<C>>(chain(v));
                var results = new C[promises.Count];
                var remaining = promises.Count;
                if (remaining == 0)
                {
                    next.Resolve(results);
                }
                for (var i = 0; i < promises.Count; i++)
                {
                    var index = i;
                    promises[i].Then(result =>
                    {
                        results[index] = result;
                        if (--remaining == 0)
                        {
                            next.Resolve(results);
                        }
                    }).Catch(next.Reject);
                }
            }, next.Reject, next.Reject);
            return next;
        }

        /// <summary>Runs onComplete however this settles, then follows the promise it returns.</summary>
        public IPromise Finally(Func<IPromise> onComplete)
        {
            var next = new Promise();
            Action adopt = () => onComplete().Then(next.Resolve).Catch(next.Reject);
            Done(v => adopt(), e => adopt(), next.Reject);
            return next;
        }

        private void Settle(PromiseState state, T value, Exception error)
        {
            List<Action> handlers;
            lock (_lock)
            {
                // A second Resolve or Reject is dropped silently here, whereas RSG's Promise<T>
                // throws a PromiseStateException when a promise that has already settled is
                // settled again.
                if (_state != PromiseState.Pending)
                {
                    return;
                }
                _value = value;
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
        private void Done(Action<T> onResolved, Action<Exception> onRejected, Action<Exception> fail)
        {
            Action handler = () =>
            {
                try
                {
                    if (_state == PromiseState.Resolved)
                    {
                        onResolved(_value);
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
