// Stand-in for the Unity engine (UnityEngine.AudioSource): no device; a played sound is logged.
namespace UnityEngine
{
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.LogFormat("[Engine stand-in] Sound: {0}", clip != null ? clip.name : "none");
        }
    }
}
