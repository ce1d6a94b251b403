// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Fetches the signed-in user's profile.</summary>
    public class NSelfFetchMessage : INCollatedMessage<INSelf>
    {
        public static NSelfFetchMessage Default()
        {
            return new NSelfFetchMessage();
        }

        INSelf INCollatedMessage<INSelf>.Execute(NakamaUser user)
        {
            return user.Snapshot();
        }
    }
}
