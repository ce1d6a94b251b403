// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
namespace Nakama
{
    /// <summary>Opaque position of the next page.</summary>
    public class NCursor : INCursor
    {
        internal NCursor(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
