// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System;

namespace Nakama
{
    /// <summary>An error answer, thrown inside the server and handed to the errback.</summary>
    internal class NError : Exception, INError
    {
        public NError(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }
}
