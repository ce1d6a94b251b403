// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>One answer type behind every result interface.</summary>
    internal class FacebookResult : ILoginResult, IGraphResult, IAppInviteResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public string RawResult { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public Texture2D Texture { get; set; }
    }
}
