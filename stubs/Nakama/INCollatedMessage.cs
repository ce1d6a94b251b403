// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>A request sent over the socket whose answer is a T.</summary>
    public interface INCollatedMessage<T>
    {
        /// <summary>Answers on the in-process server for the signed-in user; throws NError for an error answer.</summary>
        internal T Execute(NakamaUser user);
    }
}
