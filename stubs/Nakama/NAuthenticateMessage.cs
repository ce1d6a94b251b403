// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Identifies the user by exactly one of a custom id, a device id or a Facebook access token.</summary>
    public class NAuthenticateMessage : INAuthenticateMessage
    {
        private NAuthenticateMessage()
        {
        }

        internal string CustomId { get; private set; }

        internal string DeviceId { get; private set; }

        internal string FacebookToken { get; private set; }

        public static NAuthenticateMessage Custom(string id)
        {
            return new NAuthenticateMessage { CustomId = id };
        }

        public static NAuthenticateMessage Device(string id)
        {
            return new NAuthenticateMessage { DeviceId = id };
        }

        public static NAuthenticateMessage Facebook(string accessToken)
        {
            return new NAuthenticateMessage { FacebookToken = accessToken };
        }
    }
}
