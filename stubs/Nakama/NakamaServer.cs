// Stand-in for the Nakama game server itself: all state in memory in this process; nothing is contacted over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Facebook.Unity;

namespace Nakama
{
    /// <summary>The server behind every NManagedClient: accounts, sessions, leaderboards, storage.</summary>
    public static class NakamaServer
    {
        private static readonly List<NakamaUser> _users = new List<NakamaUser>();
        private static readonly Dictionary<string, List<NLeaderboardRecord>> _boards = new Dictionary<string, List<NLeaderboardRecord>>();
        private static readonly List<NStorageData> _storage = new List<NStorageData>();

        static NakamaServer()
        {
            Reset();
        }

        public static TimeSpan SessionLifetime { get; set; }

        public static IReadOnlyList<NakamaUser> Users
        {
            get { return _users.AsReadOnly(); }
        }

        /// <summary>A board's records, best first (ties: earlier first), ranked; empty for an unknown board.</summary>
        public static IList<INLeaderboardRecord> Records(string leaderboardId)
        {
            return Board(leaderboardId, false).Select((record, index) => (INLeaderboardRecord)record.Ranked(index + 1)).ToList();
        }

        public static string ReadStorage(string userId, string bucket, string collection, string record)
        {
            var data = Read(new NStorageData(bucket, collection, record, userId, null));
            return data == null ? null : data.Value;
        }

        public static void Reset()
        {
            _users.Clear();
            _boards.Clear();
            _storage.Clear();
            SessionLifetime = TimeSpan.FromHours(1);
        }

        /// <summary>Login (or register) by custom id, device id or Facebook token.</summary>
        internal static INSession Authenticate(NAuthenticateMessage message, bool register)
        {
            var facebookId = message.FacebookToken == null ? null : AccessToken.UserIdOf(message.FacebookToken);
            if (message.FacebookToken != null && facebookId == null)
            {
                throw new NError(ErrorCode.AuthError, "Facebook access token is not valid");
            }
            if (string.IsNullOrEmpty(message.CustomId ?? message.DeviceId ?? facebookId))
            {
                throw new NError(ErrorCode.BadInput, "Missing id");
            }
            var user = _users.Find(u => (message.CustomId != null && u.CustomId == message.CustomId)
                || u.DeviceIds.Contains(message.DeviceId) || (facebookId != null && u.FacebookId == facebookId));
            if (user == null && !register)
            {
                throw new NError(ErrorCode.UserNotFound, "User account not found");
            }
            if (user != null && register)
            {
                throw new NError(ErrorCode.UserRegisterInuse, "Id is in use");
            }
            if (register)
            {
                user = new NakamaUser(Guid.NewGuid().ToString()) { CustomId = message.CustomId, FacebookId = facebookId };
                if (message.DeviceId != null)
                {
                    user.DeviceIds.Add(message.DeviceId);
                }
                _users.Add(user);
            }
            var expiresAt = DateTimeOffset.UtcNow.Add(SessionLifetime).ToUnixTimeMilliseconds();
            // The token is base64 of this JSON alone, with no signature, unlike Nakama, whose
            // session tokens are signed JWTs.
            var json = "{\"uid\":\"" + user.Id + "\",\"exp\":" + expiresAt + "}";
            return NSession.Restore(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
        }

        /// <summary>The user id of a well-formed unexpired token, or null; an unknown user is recreated empty (the token is trusted).</summary>
        internal static string Connect(string token)
        {
            var session = NSession.Restore(token);
            if (session.Id == null || session.HasExpired(DateTime.UtcNow))
            {
                return null;
            }
            if (!_users.Any(u => u.Id == session.Id))
            {
                _users.Add(new NakamaUser(session.Id));
            }
            return session.Id;
        }

        internal static NakamaUser User(string id)
        {
            var user = _users.Find(u => u.Id == id);
            if (user == null)
            {
                throw new NError(ErrorCode.UserNotFound, "User account not found");
            }
            return user;
        }

        /// <summary>The live records of a board, kept best first.</summary>
        internal static List<NLeaderboardRecord> Board(string leaderboardId, bool create = true)
        {
            List<NLeaderboardRecord> board;
            if (!_boards.TryGetValue(leaderboardId, out board))
            {
                board = new List<NLeaderboardRecord>();
                if (create)
                {
                    _boards[leaderboardId] = board;
                }
            }
            return board;
        }

        internal static NStorageData Write(NStorageData data)
        {
            // A write replaces the value under the same bucket, collection, record and owner and
            // keeps no version, unlike Nakama, whose storage writes carry a version.
            _storage.RemoveAll(data.SameKey);
            _storage.Add(data);
            return data;
        }

        internal static NStorageData Read(NStorageData key)
        {
            return _storage.Find(key.SameKey);
        }
    }
}
