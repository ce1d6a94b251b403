// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Init, login as the test users that FB_TEST_USER lists, Graph queries and invites; callbacks run at once.</summary>
    public static class FB
    {
        private const string DefaultUserId = "100000000000001";
        private const string LogPrefix = "[Facebook stand-in] ";

        public static bool IsInitialized { get; private set; }

        /// <summary>Logins so far: each one signs in the next id of FB_TEST_USER's list.</summary>
        private static int _logins;

        /// <summary>Graph queries that get no answer, as over a network that drops them: none unless a test adds one.</summary>
        public static readonly List<string> Unanswered = new List<string>();

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static string AppId
        {
            get { return "stand-in-app"; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var ids = (Environment.GetEnvironmentVariable("FB_TEST_USER") ?? "").Split(',');
            var userId = ids[Math.Min(_logins++, ids.Length - 1)].Trim();
            if (userId == "cancel")
            {
                AccessToken.CurrentAccessToken = null;
                Debug.Log(LogPrefix + "login cancelled");
                callback(new FacebookResult { Cancelled = true, RawResult = "{\"cancelled\":true}" });
                return;
            }
            userId = string.IsNullOrEmpty(userId) ? DefaultUserId : userId;
            var token = new AccessToken(Guid.NewGuid().ToString("N"), userId);
            AccessToken.CurrentAccessToken = token;
            Debug.Log(LogPrefix + "logged in as test user " + userId);
            var raw = new Dictionary<string, object> { { "user_id", userId }, { "access_token", token.TokenString } };
            callback(new FacebookResult { RawResult = JsonSerializer.Serialize(raw) });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log(LogPrefix + "logged out");
        }

        /// <summary>Answers "/me" with id and name, and "/&lt;id&gt;/picture?..." with a blank 150x150 texture.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (Unanswered.Exists(query.Contains))
            {
                return;
            }
            var token = AccessToken.CurrentAccessToken;
            var result = new FacebookResult();
            if (token == null)
            {
                result.Error = "not logged in";
            }
            else if (query.StartsWith("/me"))
            {
                result.ResultDictionary = new Dictionary<string, object> { { "id", token.UserId }, { "name", "Facebook User " + token.UserId } };
                result.RawResult = JsonSerializer.Serialize(result.ResultDictionary);
            }
            else if (query.Contains("/picture"))
            {
                result.Texture = new Texture2D(150, 150);
            }
            else
            {
                result.Error = "unsupported query " + query;
            }
            callback(result);
        }

        /// <summary>Back to the start state for the tests: uninitialized and logged out.</summary>
        public static void Reset()
        {
            IsInitialized = false;
            _logins = 0;
            AccessToken.CurrentAccessToken = null;
            Unanswered.Clear();
        }

        /// <summary>The mobile-only dialogs.</summary>
        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                Debug.Log(LogPrefix + "app invite for " + appLinkUrl);
                var raw = new Dictionary<string, object> { { "app_link_url", appLinkUrl.ToString() } };
                callback(new FacebookResult { RawResult = JsonSerializer.Serialize(raw) });
            }
        }
    }
}
