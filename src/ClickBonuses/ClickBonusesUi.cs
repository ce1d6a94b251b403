/*
 * Shows on-screen feedback whenever a click bonus is used, listening for ClickBonusUsedEvent only
 * while the component is enabled. Coins and gems bonuses place a shared currency panel just above
 * the bonus sprite, clamped to ShowBounds, which fades in and later fades out. Gems also start a
 * pick animation, TowerX2 pulses the play-tower button, and FastUpgrade shows a one-time popup and
 * pulses the target building. Awake hides the panel first, and _hideTween carries the pending
 * fade-out from one show to the next.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Enums;
using Events;
using Gamelogic.Extensions;
using Store;
using UI;
using UI.LocationTabs;
using UnityEngine;
using Utils;


namespace ClickBonuses
{
    public class ClickBonusesUi : MonoBehaviour
    {
        public GameObject UpgradePopupPrefab;
        [Space]
        public RectTransform PlayTowerButton;
        public RectTransform ShowBounds;
        public CurrencyGroup CurrencyPanel;
        /// <summary>
        /// Seconds from the start of a show until the fade-out begins; with 1.5 the panel starts
        /// fading at 1.5 s and is deactivated at 1.8 s.
        /// </summary>
        public float TimeBeforeHide = 1.5f;
        
        [Header("For testing")]
        public Transform ShowPos;
        public Price ShowValue;

        /// <summary>
        /// Cached from CurrencyPanel in Awake; ShowCurrencyPanel controls the panel's visibility
        /// through both its alpha and its GameObject's active state.
        /// </summary>
        private CanvasGroup _currencyGroup;
        /// <summary>
        /// Fade-out of the panel currently on screen, kept so the next show can cancel it.
        /// </summary>
        private Tween _hideTween;
        /// <summary>
        /// Stays null until OnEnable has run, which OnDisable checks before unsubscribing.
        /// </summary>
        private EventManager _eventManager;

        private void Awake()
        {
            // The panel starts transparent and inactive, so the first show fades in from zero.
            _currencyGroup = CurrencyPanel.GetComponent<CanvasGroup>();
            _currencyGroup.alpha = 0;
            _currencyGroup.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            _eventManager = PersistentSingleton<EventManager>.Instance;
            _eventManager.AddListener<ClickBonusUsedEvent>(OnBonusUsed);
        }

        private void OnDisable()
        {
            if (_eventManager == null)
            {
                return;
            }
            
            _eventManager.RemoveListener<ClickBonusUsedEvent>(OnBonusUsed);
        }
        
        
        private void OnBonusUsed(ClickBonusUsedEvent e)
        {
            var renderer = e.BonusTransform.GetComponentInChildren<SpriteRenderer>();
            // Lifts the anchor by half the sprite's world height, e.g. a sprite 2 units tall
            // raises it by 1.
            var offset = renderer.bounds.size.y / 2;
            var pos = e.BonusTransform.position + new Vector3(0, offset, 0);
            
            switch (e.Bonus.BonusType)
            {
                case Enums.ClickBonuses.Coins:
                    // Each cast relies on Bonus being the concrete type that matches BonusType; a
                    // mismatch throws InvalidCastException.
                    var coinBonus = (ClickBonusCoins)e.Bonus;
                    var text = $"+{NumberFormat.ToFormattedString(coinBonus.Value, '.', 2)}";
                    ShowCurrencyPanel(pos, Currency.Coins, text);
                    break;
                case Enums.ClickBonuses.Gems:
                    var gemsBonus = (ClickBonusGems)e.Bonus;
                    var gemsText = $"+{gemsBonus.Gems}";
                    ShowCurrencyPanel(pos, Currency.Gems, gemsText);
                    
                    // Integer division: 10 gems start 3 pickups, and fewer than 3 gems start 0; it
                    // starts from the bonus position, not the raised one.
                    GemsPickAnimation.Instance.StartAnimation(gemsBonus.Gems / 3, e.BonusTransform.position);

                    break;
                case Enums.ClickBonuses.TowerX2:
                    // Scales up to 1.1 over 0.4 s, and the second yoyo loop returns it, 0.8 s in
                    // total.
                    PlayTowerButton.DOScale(new Vector3(1.1f, 1.1f, 1), 0.4f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                    break;
                case Enums.ClickBonuses.FastUpgrade:
                    // The flag is stored before the popup is spawned, so the popup appears at most
                    // once while the pref persists.
                    var shown = ObscuredPrefs.GetBool(PrefNames.ClickBonusUpgradeSeen, false);
                    if (!shown)
                    {
                        ObscuredPrefs.SetBool(PrefNames.ClickBonusUpgradeSeen, true);
                        
                        var canvas = GameObject.FindGameObjectWithTag("MainCanvas");
                        var popup = Instantiate(UpgradePopupPrefab);
                        // After reparenting, the local transform is reset so the popup sits
                        // centred at unit scale; a zero sizeDelta sizes it to whatever its anchors
                        // span.
                        popup.transform.SetParent(canvas.transform);
                        popup.transform.localPosition = Vector3.zero;
                        popup.transform.localRotation = Quaternion.identity;
                        popup.transform.localScale = Vector3.one;
                        
                        popup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    }
                    
                    var upgradeBonus = (ClickBonusUpgrade) e.Bonus;
                    // The building pulse runs on every FastUpgrade, whether or not the popup was
                    // shown.
                    upgradeBonus.TargetBuilding.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 0.35f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
                    break;
            }
        }

        public void ShowCurrencyPanel(Vector3 position, Currency currency, string value)
        {
            CurrencyPanel.SetValue(value, currency, true);
            
            // Each axis is clamped between ShowBounds.rect's limits, e.g. x 900 with xMax 500
            // becomes 500.
            position.x = Mathf.Clamp(position.x, ShowBounds.rect.xMin, ShowBounds.rect.xMax);
            position.y = Mathf.Clamp(position.y, ShowBounds.rect.yMin, ShowBounds.rect.yMax);
            CurrencyPanel.transform.position = position;
            
            // Resetting alpha means a repeated show restarts the fade from transparent, even if
            // the panel is still visible.
            _currencyGroup.alpha = 0;
            _currencyGroup.gameObject.SetActive(true);
            _currencyGroup.DOFade(1, 0.3f);
            // An earlier popup's pending fade-out would hide this one too early.
            _hideTween?.Kill();
            // The delay starts now and runs alongside the 0.3 s fade-in; completion deactivates
            // the panel again.
            _hideTween = _currencyGroup.DOFade(0, 0.3f).SetDelay(TimeBeforeHide).OnComplete(() =>
                                                                         {
                                                                             _currencyGroup.gameObject.SetActive(false);
                                                                         });
        }
                                    
    }
}
