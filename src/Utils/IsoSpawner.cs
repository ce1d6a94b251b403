/*
 * Shows copies of prefabs at spawn points and reuses inactive copies of the same prefab. Each
 * shown copy gets a looping float tween and a countdown. Update lowers the countdowns by the frame
 * time, and Hide removes a copy's countdown and tween and deactivates it, which makes it free for
 * reuse.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Shows pooled objects at spawn points on the city; each floats, and is switched off when its
    /// lifetime ends untapped.
    /// </summary>
    public class IsoSpawner : MonoBehaviour
    {
        public GameObject[] ObjectsForSpawn;
        public Transform[] SpawnPoints;
        [Tooltip("Время жизни, от и до, сек")]
        public Vector2 Lifetime = new Vector2(8f, 15f);
        public float FloatHeight = 0.2f;

        /// <summary>
        /// Maps each created copy to its prefab. Entries are only ever added, so copies are reused,
        /// never destroyed.
        /// </summary>
        private readonly Dictionary<GameObject, GameObject> _pool = new Dictionary<GameObject, GameObject>();
        /// <summary>
        /// Seconds left for copies that are counting down; a shown copy that is missing here stays
        /// on screen.
        /// </summary>
        private readonly Dictionary<GameObject, float> _timeLeft = new Dictionary<GameObject, float>();
        /// <summary>
        /// The float tween of each shown copy; its keys are what KillAll hides.
        /// </summary>
        private readonly Dictionary<GameObject, Tween> _tweens = new Dictionary<GameObject, Tween>();

        /// <summary>
        /// A null prefab, a negative lifetime or a negative spawn point is chosen at random.
        /// </summary>
        public GameObject SpawnRandom(GameObject prefab, float lifetime, int spawnPoint)
        {
            if (prefab == null)
            {
                // The int overload excludes its upper bound, so with 3 prefabs it returns 0, 1 or
                // 2.
                prefab = ObjectsForSpawn[Random.Range(0, ObjectsForSpawn.Length)];
            }
            if (lifetime < 0)
            {
                // The float overload includes both ends, so the default range gives 8 to 15
                // seconds.
                lifetime = Random.Range(Lifetime.x, Lifetime.y);
            }
            if (spawnPoint < 0)
            {
                spawnPoint = Random.Range(0, SpawnPoints.Length);
            }

            var spawned = Take(prefab);
            var position = SpawnPoints[spawnPoint].position;
            spawned.transform.position = position;
            spawned.SetActive(true);
            _timeLeft[spawned] = lifetime;
            // Rises by FloatHeight over one second, then falls back, looping until Hide kills it.
            _tweens[spawned] = spawned.transform.DOMove(position + new Vector3(0, FloatHeight, 0), 1f)
                .SetEase(Ease.InOutSine)
                .SetLoops(-1, LoopType.Yoyo);
            Debug.LogFormat("{0} shown at spawn point {1} for {2:F1} s", prefab.name, spawnPoint, lifetime);
            return spawned;
        }

        /// <summary>
        /// Holds the objects on screen until KillAll; objects shown later run their lifetime.
        /// </summary>
        public void PauseAll()
        {
            // Only the countdowns are cleared; the tweens stay, so KillAll can still find these
            // copies.
            _timeLeft.Clear();
            foreach (var tween in _tweens.Values)
            {
                tween.Pause();
            }
        }

        public void KillAll()
        {
            // Loops over a copy of the keys because Hide removes entries from _tweens.
            foreach (var spawned in new List<GameObject>(_tweens.Keys))
            {
                Hide(spawned);
            }
        }

        private void Update()
        {
            // Loops over a copy of the keys because the loop writes to _timeLeft and Hide removes
            // from it.
            foreach (var spawned in new List<GameObject>(_timeLeft.Keys))
            {
                _timeLeft[spawned] -= Time.deltaTime;
                if (_timeLeft[spawned] <= 0)
                {
                    Debug.LogFormat("{0} was not tapped in time", spawned.name);
                    Hide(spawned);
                }
            }
        }

        private GameObject Take(GameObject prefab)
        {
            foreach (var pair in _pool)
            {
                // Reuses the first inactive copy of the same prefab, in dictionary order.
                if (pair.Value == prefab && !pair.Key.activeSelf)
                {
                    return pair.Key;
                }
            }
            // When no copy is free, a new one is parented under the spawner and recorded with its
            // prefab.
            var created = Instantiate(prefab);
            created.transform.SetParent(transform);
            _pool.Add(created, prefab);
            return created;
        }

        private void Hide(GameObject spawned)
        {
            _timeLeft.Remove(spawned);
            if (_tweens.TryGetValue(spawned, out var tween))
            {
                tween.Kill();
                _tweens.Remove(spawned);
            }
            spawned.SetActive(false);
        }
    }
}
