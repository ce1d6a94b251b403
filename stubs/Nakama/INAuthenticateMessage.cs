// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A login or register request.</summary>
    public interface INAuthenticateMessage
    {
    }
}
