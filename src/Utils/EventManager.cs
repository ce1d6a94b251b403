using System;
using System.Collections.Generic;
using Events;

namespace Utils
{
    /// <summary>
    /// Listeners of an event's type are called in the order they were added; a listener may remove
    /// itself while it is called.
    /// </summary>
    public class EventManager : PersistentSingleton<EventManager>
    {
        private readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

        public void AddListener<T>(Action<T> listener) where T : GameEvent
        {
            if (!_listeners.TryGetValue(typeof(T), out var list))
            {
                list = new List<Delegate>();
                _listeners.Add(typeof(T), list);
            }
            list.Add(listener);
        }

        public void RemoveListener<T>(Action<T> listener) where T : GameEvent
        {
            if (_listeners.TryGetValue(typeof(T), out var list))
            {
                list.Remove(listener);
            }
        }

        public void TriggerEvent(GameEvent e)
        {
            if (!_listeners.TryGetValue(e.GetType(), out var list))
            {
                return;
            }
            foreach (var listener in list.ToArray())
            {
                listener.DynamicInvoke(e);
            }
        }
    }
}
