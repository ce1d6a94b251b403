// Stand-in for the Facebook Unity SDK: written from this game's callers; signs in local test users, no network.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Answer of a Graph API call: a dictionary, or a texture for a picture query.</summary>
    public interface IGraphResult
    {
        string Error { get; }

        IDictionary<string, object> ResultDictionary { get; }

        Texture2D Texture { get; }

        string RawResult { get; }
    }
}
