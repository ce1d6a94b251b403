/*
 * Records the current screen and shows popups one at a time from a first-in, first-out queue.
 * Adding a popup shows it at once only when none is open. Closing hides the current popup and
 * shows the next queued one, if any.
 */
using System;
using System.Collections.Generic;
using Enums;
using UI.SaveSettings;
using UnityEngine;
using Utils;

namespace UI
{
    /// <summary>
    /// The screen shown and the popups: one open at a time, the others wait in line.
    /// </summary>
    public class MainUiSystem : PersistentSingleton<MainUiSystem>
    {
        public enum ScreenState
        {
            Location,
            Tower,
        }

        public enum PopupState
        {
            None,
            SaveSync,
        }

        public ScreenState CurrentScreen = ScreenState.Location;

        private readonly Queue<Popups> _popups = new Queue<Popups>();

        public PopupState CurrentPopup { get; private set; } = PopupState.None;

        public void AddPopupAsLast(Popups popup)
        {
            _popups.Enqueue(popup);
            if (CurrentPopup == PopupState.None)
            {
                ShowNextPopup();
            }
        }

        public void ClosePopup()
        {
            // Hiding None only logs, so closing with nothing open just tries the queue.
            SetPopupVisible(CurrentPopup, false);
            CurrentPopup = PopupState.None;
            ShowNextPopup();
        }

        private void ShowNextPopup()
        {
            if (_popups.Count == 0)
            {
                return;
            }
            // The Popups value is converted to PopupState by its name, so both enums need a member
            // of the same name, or Enum.Parse throws.
            CurrentPopup = (PopupState) Enum.Parse(typeof(PopupState), _popups.Dequeue().ToString());
            SetPopupVisible(CurrentPopup, true);
        }

        private static void SetPopupVisible(PopupState popup, bool visible)
        {
            Debug.LogFormat("Popup {0} {1}", popup, visible ? "shown" : "closed");
            // Only SaveSync has a panel to switch; other states are only logged.
            if (popup == PopupState.SaveSync)
            {
                Singleton<SaveSyncPopup>.Instance.Panel.SetActive(visible);
            }
        }
    }
}
