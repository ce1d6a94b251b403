// Stand-in for Gamelogic Extensions' Clock: written from this game's callers. A countdown that runs
// while unpaused and raises OnClockExpired once when it reaches zero.
using System;

namespace Gamelogic.Extensions
{
    public class Clock
    {
        private float _timeLeft;
        private bool _paused = true;

        public event Action OnClockExpired;

        public bool IsDone { get; private set; } = true;

        /// <summary>
        /// Sets the time left and pauses the clock; Unpause starts it.
        /// </summary>
        public void Reset(float seconds)
        {
            _timeLeft = seconds;
            _paused = true;
            IsDone = false;
        }

        public void Unpause()
        {
            _paused = false;
        }

        public void Update(float deltaTime)
        {
            if (_paused || IsDone)
            {
                return;
            }
            _timeLeft -= deltaTime;
            if (_timeLeft <= 0)
            {
                _timeLeft = 0;
                IsDone = true;
                OnClockExpired?.Invoke();
            }
        }
    }
}
