// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System;

namespace Nakama
{
    /// <summary>A signed-in user's session token.</summary>
    public interface INSession
    {
        string Id { get; }

        string Token { get; }

        /// <summary>Unix time in milliseconds.</summary>
        long ExpiresAt { get; }

        bool HasExpired(DateTime time);
    }
}
