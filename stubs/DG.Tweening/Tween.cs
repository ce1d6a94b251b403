// Stand-in for DOTween (DG.Tweening.Tween): written from this game's callers. A tween moves one value
// from where it is when it starts (after its delay) to its end, frame by frame on the engine
// stand-in's loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        private readonly UnityEngine.Object _target;
        private readonly Action _capture;
        private readonly Action<float> _apply;
        private readonly float _duration;
        private float _elapsed;
        private float _delay;
        private int _loops = 1;
        private LoopType _loopType;
        private Ease _ease = Ease.OutQuad;
        private TweenCallback _onComplete;
        private bool _started;
        private bool _paused;

        /// <summary>
        /// capture takes the start value; apply sets the value at a progress from 0 to 1 (eased).
        /// </summary>
        internal Tween(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _capture = capture;
            _apply = apply;
            TweenRunner.Add(this);
        }

        internal bool Active { get; private set; } = true;

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType)
        {
            _loops = loops;
            _loopType = loopType;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        public void Pause()
        {
            _paused = true;
        }

        /// <summary>
        /// Stops the tween; with complete, it first jumps to its end and calls OnComplete.
        /// </summary>
        public void Kill(bool complete = false)
        {
            if (!Active)
            {
                return;
            }
            Active = false;
            if (complete && _target != null)
            {
                Start();
                _apply(Eased(_loops > 0 && _loopType == LoopType.Yoyo && _loops % 2 == 0 ? 0 : 1));
                _onComplete?.Invoke();
            }
        }

        internal void Update(float deltaTime)
        {
            if (_target == null)
            {
                Active = false;
                return;
            }
            if (_paused)
            {
                return;
            }
            _elapsed += deltaTime;
            if (_elapsed < _delay)
            {
                return;
            }
            Start();
            var time = _elapsed - _delay;
            var loop = _duration > 0 ? (int) (time / _duration) : int.MaxValue;
            if (_loops >= 0 && loop >= _loops)
            {
                Kill(true);
                return;
            }
            var progress = _duration > 0 ? time / _duration - loop : 1;
            _apply(Eased(_loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - progress : progress));
        }

        private void Start()
        {
            if (!_started)
            {
                _started = true;
                _capture();
            }
        }

        private float Eased(float t)
        {
            switch (_ease)
            {
                case Ease.InOutSine:
                    return (float) (-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.OutQuad:
                    return 1 - (1 - t) * (1 - t);
                default:
                    return t;
            }
        }
    }
}
