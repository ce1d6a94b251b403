// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A friend of the signed-in user; Metadata is the friend's profile metadata JSON.</summary>
    public interface INFriend
    {
        string Id { get; }

        string Fullname { get; }

        string AvatarUrl { get; }

        string Metadata { get; }

        FriendState State { get; }
    }
}
