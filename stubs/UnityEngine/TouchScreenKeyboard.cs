// Stand-in for the Unity engine (UnityEngine.TouchScreenKeyboard): the one on-screen keyboard; the
// host types into it (Submit) or cancels it (Cancel).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        /// <summary>
        /// The open keyboard, or null when none is open.
        /// </summary>
        public static TouchScreenKeyboard Current { get; private set; }

        public string text { get; set; }

        /// <summary>
        /// True once the keyboard is closed, by a submit or a cancel.
        /// </summary>
        public bool done { get; private set; }

        public bool wasCanceled { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            Current = new TouchScreenKeyboard {text = text};
            Debug.LogFormat("[Engine stand-in] Keyboard open: '{0}'", text);
            return Current;
        }

        public void Submit(string typed)
        {
            text = typed;
            done = true;
            Close();
        }

        public void Cancel()
        {
            wasCanceled = true;
            done = true;
            Close();
        }

        internal static void Close()
        {
            Current = null;
        }
    }
}
