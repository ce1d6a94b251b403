// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;

namespace Nakama
{
    /// <summary>A page of results; Cursor is null when no more pages remain.</summary>
    public interface INResultSet<T>
    {
        IList<T> Results { get; }

        INCursor Cursor { get; }
    }
}
