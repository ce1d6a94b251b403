// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
namespace Facebook.Unity
{
    /// <summary>Answer of the login dialog.</summary>
    public interface ILoginResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }
}
