// Stand-in for the RSG C# promises library (RSG.Promise): written from this game's callers.
using System;

namespace RSG
{
    /// <summary>A promise that settles without a value.</summary>
    public interface IPromise
    {
        IPromise Then(Action onResolved);

        IPromise Then(Func<IPromise> onResolved);

        IPromise<T> Then<T>(Func<IPromise<T>> onResolved);

        IPromise Catch(Action<Exception> onRejected);
    }
}
