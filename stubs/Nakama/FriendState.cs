// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>How a friend relates to the signed-in user.</summary>
    public enum FriendState
    {
        Friend,
        Invite,
        Invited,
        Blocked
    }
}
