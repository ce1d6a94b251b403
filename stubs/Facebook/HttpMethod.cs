// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
namespace Facebook.Unity
{
    /// <summary>HTTP verb of a Graph API call.</summary>
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
