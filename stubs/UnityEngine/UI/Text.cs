// Stand-in for the Unity engine's UI (UnityEngine.UI.Text): holds the text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
