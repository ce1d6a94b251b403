// Stand-in for DOTween's hidden updater: a behaviour on the engine stand-in's loop that advances
// every tween once a frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<TweenRunner>();
            }
            _instance._tweens.Add(tween);
        }

        private void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                tween.Update(Time.deltaTime);
            }
            _tweens.RemoveAll(tween => !tween.Active);
        }
    }
}
