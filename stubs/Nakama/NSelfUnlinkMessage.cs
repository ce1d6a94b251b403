// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Removes the signed-in user's Facebook link when it is the given Facebook id.</summary>
    public class NSelfUnlinkMessage : INCollatedMessage<bool>
    {
        private string _facebookId;

        public static NSelfUnlinkMessage Facebook(string facebookId)
        {
            return new NSelfUnlinkMessage { _facebookId = facebookId };
        }

        bool INCollatedMessage<bool>.Execute(NakamaUser user)
        {
            if (string.IsNullOrEmpty(_facebookId) || user.FacebookId != _facebookId)
            {
                throw new NError(ErrorCode.BadInput, "Facebook id is not linked to this user");
            }
            user.FacebookId = null;
            return true;
        }
    }
}
