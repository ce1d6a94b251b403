// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Socket kind the client would use; the client builder takes it and drops it.</summary>
    public enum TransportType
    {
        Socket,
        WebSocket
    }
}
