// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
namespace Facebook.Unity
{
    /// <summary>Called when FB.Init has finished.</summary>
    public delegate void InitDelegate();
}
