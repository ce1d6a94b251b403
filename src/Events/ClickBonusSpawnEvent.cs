/*
 * Carries the game object just spawned for a click bonus.
 */
using UnityEngine;

namespace Events
{
    public class ClickBonusSpawnEvent : GameEvent
    {
        public readonly GameObject SpawnedObject;

        public ClickBonusSpawnEvent(GameObject spawnedObject)
        {
            SpawnedObject = spawnedObject;
        }
    }
}
