/*
 * Exposes the most recently awakened instance through a static property. StartAnimation makes
 * count copies of the gem prefab at the start point and tweens each to the target with DOTween.
 */
using DG.Tweening;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Gems that fly from a point to the gems counter, then go.
    /// </summary>
    public class GemsPickAnimation : MonoBehaviour
    {
        public static GemsPickAnimation Instance { get; private set; }

        public GameObject GemPrefab;
        public Transform Target;
        public float FlyTime = 0.6f;

        private void Awake()
        {
            Instance = this;
        }

        public void StartAnimation(int count, Vector3 from)
        {
            Debug.LogFormat("{0} gems fly to the counter", count);
            for (var i = 0; i < count; i++)
            {
                var gem = Instantiate(GemPrefab);
                gem.transform.SetParent(transform);
                gem.transform.position = from;
                // Each gem waits 0.1 s longer than the previous one. With 5 gems and the default
                // fly time, the last one leaves at 0.4 s, lands at 1.0 s and is then destroyed.
                gem.transform.DOMove(Target.position, FlyTime).SetDelay(0.1f * i).OnComplete(() => Destroy(gem));
            }
        }
    }
}
