// Stand-in for the Unity engine (UnityEngine.AudioClip): a placeholder; the sound is missing.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
