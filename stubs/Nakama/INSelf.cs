// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>The signed-in user's own profile.</summary>
    public interface INSelf
    {
        string Id { get; }

        string Fullname { get; }

        string AvatarUrl { get; }

        string Location { get; }

        string FacebookId { get; }

        string Metadata { get; }
    }
}
