// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Linq;
using Facebook.Unity;

namespace Nakama
{
    /// <summary>Adds a Facebook account or a device id to the signed-in user; UserLinkInuse when another user has it.</summary>
    public class NSelfLinkMessage : INCollatedMessage<bool>
    {
        private string _facebookToken;
        private string _deviceId;

        public static NSelfLinkMessage Facebook(string accessToken)
        {
            return new NSelfLinkMessage { _facebookToken = accessToken };
        }

        public static NSelfLinkMessage Device(string id)
        {
            return new NSelfLinkMessage { _deviceId = id };
        }

        bool INCollatedMessage<bool>.Execute(NakamaUser user)
        {
            var facebookId = _deviceId == null ? AccessToken.UserIdOf(_facebookToken) : null;
            if (_deviceId == null && facebookId == null)
            {
                throw new NError(ErrorCode.AuthError, "Facebook access token is not valid");
            }
            if (NakamaServer.Users.Any(other => other.Id != user.Id && (facebookId != null ? other.FacebookId == facebookId : other.DeviceIds.Contains(_deviceId))))
            {
                throw new NError(ErrorCode.UserLinkInuse, "Identity is in use by another user");
            }
            if (facebookId != null)
            {
                user.FacebookId = facebookId;
            }
            else if (!user.DeviceIds.Contains(_deviceId))
            {
                user.DeviceIds.Add(_deviceId);
            }
            return true;
        }
    }
}
