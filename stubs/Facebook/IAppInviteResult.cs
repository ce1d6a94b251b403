// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
namespace Facebook.Unity
{
    /// <summary>Answer of the app invite dialog.</summary>
    public interface IAppInviteResult
    {
        string RawResult { get; }

        string Error { get; }
    }
}
