// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>The signed-in user's token; every token issued is remembered, standing for Facebook's own records.</summary>
    public class AccessToken
    {
        private static readonly Dictionary<string, string> _owners = new Dictionary<string, string>();

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
            _owners[tokenString] = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        /// <summary>The user a token was issued to, or null: stands for the server-side Graph check.</summary>
        internal static string UserIdOf(string token)
        {
            string userId;
            return token != null && _owners.TryGetValue(token, out userId) ? userId : null;
        }
    }
}
