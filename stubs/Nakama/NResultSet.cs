// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System.Collections.Generic;

namespace Nakama
{
    /// <summary>A page of results; Cursor is null when no more pages remain.</summary>
    public class NResultSet<T> : INResultSet<T>
    {
        internal NResultSet(IList<T> results, INCursor cursor)
        {
            Results = results;
            Cursor = cursor;
        }

        public IList<T> Results { get; private set; }

        public INCursor Cursor { get; private set; }
    }
}
