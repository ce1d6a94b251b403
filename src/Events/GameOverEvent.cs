/*
 * Carries the tower's block objects and whether a continue was used; AchievementSystem refreshes
 * its achievements when it arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
    public class GameOverEvent : GameEvent
    {
        public readonly List<GameObject> Tower;
        public readonly bool ContinueUsed;

        public GameOverEvent(List<GameObject> tower, bool continueUsed)
        {
            Tower = tower;
            ContinueUsed = continueUsed;
        }
    }
}
