// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Why the socket closed; Code 1000 is a normal close.</summary>
    public class NDisconnectEvent
    {
        internal NDisconnectEvent(int code, string reason)
        {
            Code = code;
            Reason = reason;
        }

        public int Code { get; private set; }

        public string Reason { get; private set; }
    }
}
