// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Where a storage value is kept.</summary>
    public interface INStorageKey
    {
        string Bucket { get; }

        string Collection { get; }

        string Record { get; }
    }
}
