// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
namespace Facebook.Unity
{
    /// <summary>Called with the answer of an FB call.</summary>
    public delegate void FacebookDelegate<T>(T result);
}
