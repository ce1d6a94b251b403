// Stand-in for the Unity engine's UI (UnityEngine.UI.Button): a mark on a clickable object; the host
// clicks by calling the method a button would be wired to.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }
}
