// Stand-in for the RSG C# promises library (RSG.Promise): written from this game's callers.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>A promise of a value. Deliberately does not extend IPromise, so the Then overloads do not clash.</summary>
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);

        IPromise Then(Func<T, IPromise> onResolved);

        IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved);

        IPromise<C> Then<C>(Func<T, C> onResolved);

        IPromise<T> Catch(Action<Exception> onRejected);

        IPromise<IEnumerable<C>> ThenAll<C>(Func<T, IEnumerable<IPromise<C>>> chain);

        IPromise Finally(Func<IPromise> onComplete);
    }
}
