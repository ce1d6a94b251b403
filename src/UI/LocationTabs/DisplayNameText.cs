/*
 * Shows the player's display name in a UI Text, loaded from the last save on enable and refreshed
 * by DisplayNameChanged events. ChangeName opens a touchscreen keyboard prefilled with the current
 * name, and Update polls it each frame. A confirmed, trimmed, non-empty entry is cut to 20
 * characters and broadcast as DisplayNameChanged, which reaches this text through its own
 * listener.
 */
using Events;
using Saves;
using Sound;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.LocationTabs
{
    public class DisplayNameText : MonoBehaviour
    {
        private TouchScreenKeyboard _keyboard;
        private const int CitynameMaxLength = 20;
        private Text _text;
        private EventManager _eventManager;

        [SerializeField] public string TestName;

        private void Awake()
        {
            _text = GetComponent<Text>();
        }

        private void OnEnable()
        {
            _text.text = Utils.PersistentSingleton<SaveSystem>.Instance.GetLastSave().PlayerDisplayName;
            _eventManager = Utils.PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<DisplayNameChanged>(OnDisplayNameChanged);
        }

        private void OnDisable()
        {
            _eventManager.RemoveListener<DisplayNameChanged>(OnDisplayNameChanged);
        }
        
        private void OnDisplayNameChanged(DisplayNameChanged e)
        {
            _text.text = e.NewName;
        }

        private void Update()
        {
            if (_keyboard == null) return;
            if (_keyboard.done && !_keyboard.wasCanceled)
            {
                var text = _keyboard.text.Trim();
                // Clearing before the empty check stops the same finished keyboard from being read
                // again next frame.
                _keyboard = null;
                if (string.IsNullOrEmpty(text)) return;
                // For example, a 25-character entry keeps only its first 20.
                if (text.Length > CitynameMaxLength) text = text.Substring(0, CitynameMaxLength);
                Utils.PersistentSingleton<EventManager>.Instance.TriggerEvent(new DisplayNameChanged(text));
            }
            else if (_keyboard.wasCanceled)
            {
                _keyboard = null;
            }
        }

        public void ChangeName()
        {
            PersistentSingleton<SoundSystem>.Instance.PlayClickSound();
            _keyboard = TouchScreenKeyboard.Open(_text.text, TouchScreenKeyboardType.Default, false, false, false);
        }
    }
}
