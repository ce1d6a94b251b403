// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;
using System.Linq;

namespace Nakama
{
    /// <summary>Lists the signed-in user's friends: every other Facebook-linked user, when this one is linked too.</summary>
    public class NFriendsListMessage : INCollatedMessage<INResultSet<INFriend>>
    {
        public static NFriendsListMessage Default()
        {
            return new NFriendsListMessage();
        }

        INResultSet<INFriend> INCollatedMessage<INResultSet<INFriend>>.Execute(NakamaUser user)
        {
            var friends = NakamaServer.Users
                .Where(other => user.FacebookId != null && other.Id != user.Id && other.FacebookId != null)
                .Select(other => (INFriend)new NFriend(other, FriendState.Friend));
            return new NResultSet<INFriend>(friends.ToList(), null);
        }
    }
}
