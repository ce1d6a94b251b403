// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A friend of the signed-in user; Metadata is the friend's profile metadata JSON.</summary>
    public class NFriend : INFriend
    {
        internal NFriend(NakamaUser user, FriendState state)
        {
            Id = user.Id;
            Fullname = user.Fullname;
            AvatarUrl = user.AvatarUrl;
            Metadata = user.Metadata ?? "{}";
            State = state;
        }

        public string Id { get; private set; }

        public string Fullname { get; private set; }

        public string AvatarUrl { get; private set; }

        public string Metadata { get; private set; }

        public FriendState State { get; private set; }
    }
}
