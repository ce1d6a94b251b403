// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A built client; it dials nothing, NManagedClient talks to the in-process server.</summary>
    public interface INClient
    {
    }
}
