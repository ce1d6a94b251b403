/*
 * Fills the sync popup's texts from a cloud save and a title choice. Yes runs the OnClickYes
 * action, if one is set, and then asks MainUiSystem to close the popup; No only closes it.
 */
using System;
using Saves;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI.SaveSettings
{
    /// <summary>
    /// Offers the cloud save from another device: Yes continues from it, No keeps the local game.
    /// </summary>
    public class SaveSyncPopup : Singleton<SaveSyncPopup>
    {
        public enum TitleType
        {
            NewSave,
            SameSave,
        }

        public GameObject Panel;
        public Text Title;
        public Text Gems;
        public Text Prestige;

        /// <summary>
        /// Set by whoever opens the popup; when it is null, Yes just closes.
        /// </summary>
        public Action OnClickYes;

        public void SetOnlineSave(OnlineSaveData save)
        {
            Gems.text = save.Gems.ToFormattedString('.', 0);
            Prestige.text = save.Prestige.ToFormattedString('.', 2);
            Debug.LogFormat("Cloud save: {0} gems, prestige {1}", Gems.text, Prestige.text);
        }

        public void SetTitle(TitleType title)
        {
            Title.text = title == TitleType.NewSave ? "A save from another device was found" : "Your cloud save";
        }

        public void YesButtonClick()
        {
            // The action runs before the close, so during it this popup is still the current one
            // and the next queued popup is not yet shown.
            OnClickYes?.Invoke();
            PersistentSingleton<MainUiSystem>.Instance.ClosePopup();
        }

        public void NoButtonClick()
        {
            PersistentSingleton<MainUiSystem>.Instance.ClosePopup();
        }
    }
}
