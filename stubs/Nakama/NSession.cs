// Stand-in for the Nakama game server's 0.x client SDK: written from this game's callers; talks to the in-process NakamaServer.
using System;
using System.Text.Json;

namespace Nakama
{
    /// <summary>A session read back from its token (base64 JSON of user id and expiry; a malformed one can't be read and throws).</summary>
    public class NSession : INSession
    {
        private NSession()
        {
        }

        public string Id { get; private set; }

        public string Token { get; private set; }

        public long ExpiresAt { get; private set; }

        public bool HasExpired(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds() >= ExpiresAt;
        }

        public static INSession Restore(string token)
        {
            var session = new NSession { Token = token };
            using (var json = JsonDocument.Parse(Convert.FromBase64String(token)))
            {
                session.ExpiresAt = json.RootElement.GetProperty("exp").GetInt64();
                session.Id = json.RootElement.GetProperty("uid").GetString();
            }
            return session;
        }
    }
}
