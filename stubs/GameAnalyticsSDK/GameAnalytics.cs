// Stand-in for the GameAnalytics SDK (an analytics service): each design event is logged and kept in
// DesignEvents for the tests; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<KeyValuePair<string, float?>> DesignEvents = new List<KeyValuePair<string, float?>>();

        public static void NewDesignEvent(string eventName)
        {
            Record(eventName, null);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record(eventName, eventValue);
        }

        private static void Record(string eventName, float? eventValue)
        {
            DesignEvents.Add(new KeyValuePair<string, float?>(eventName, eventValue));
            Debug.LogFormat("[GameAnalytics stand-in] design event {0}{1}", eventName, eventValue.HasValue ? " = " + eventValue.Value : string.Empty);
        }
    }
}
