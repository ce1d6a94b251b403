// Stand-in for the Unity engine (UnityEngine.YieldInstruction): written from this game's callers.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
