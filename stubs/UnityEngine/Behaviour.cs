// Stand-in for the Unity engine (UnityEngine.Behaviour): written from this game's callers.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour && gameObject.Live)
                {
                    if (value)
                    {
                        Engine.Wake(behaviour);
                    }
                    else
                    {
                        Engine.Sleep(behaviour);
                    }
                }
            }
        }
    }
}
