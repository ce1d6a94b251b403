// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>An error answer.</summary>
    public interface INError
    {
        ErrorCode Code { get; }

        string Message { get; }
    }
}
