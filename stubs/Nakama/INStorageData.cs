// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A storage value with its key and owner.</summary>
    public interface INStorageData : INStorageKey
    {
        string UserId { get; }

        string Value { get; }
    }
}
