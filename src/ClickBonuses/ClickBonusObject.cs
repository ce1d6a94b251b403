/*
 * Behaviour of one clickable bonus object. OnEnable resets its state and starts a looping glow
 * pulse, SetUsed resolves the bonus and reports it, and OnDisable reports a bonus that disappeared
 * unused. ClickBonusSpawner either assigns a bonus through SetBonus or leaves it null, and it
 * learns how the object ended through KillObject or ClickBonusNotUsed.
 */
using DG.Tweening;
using Enums;
using Events;
using Gamelogic.Extensions;
using UnityEngine;
using Utils;

namespace ClickBonuses
{
	public class ClickBonusObject : MonoBehaviour
	{
		public ClickBonusSettings Settings;
		public SpriteRenderer GlowSprite;

		public IClickBonus Bonus;

		public bool CanPick = true;

		private bool _used;
		
		private Vector3 _startScale;
		private Tween _glowTween;
		
		private ClickBonusSpawner _bonusSpawner;

		private void Awake()
		{
			if (GlowSprite != null)
			{
				_startScale = GlowSprite.transform.localScale;
			}

			if (Settings == null)
			{
				Settings = ResourceLoader.GetData<ClickBonusSettings>("ClickBonusSettings");
			}
		}

		private void OnEnable()
		{
			// State is reset on every enable, so a reused object starts unpicked and without a
			// bonus.
			_used = false;
			Bonus = null;
			CanPick = true;
			_bonusSpawner = Singleton<ClickBonusSpawner>.Instance;
			if (GlowSprite != null)
			{
				GlowSprite.transform.localScale = _startScale;
				
				// Scales the glow to 110% and back over one second each way, repeating without end
				// until the tween is killed in OnDisable.
				_glowTween = GlowSprite.transform.DOScale(_startScale * 1.1f, 1f)
					.SetEase(Ease.InOutSine)
					.SetLoops(-1, LoopType.Yoyo)
					.OnComplete(() =>
					{
						GlowSprite.transform.localScale = _startScale;
					});
			}
		}

		private void OnDisable()
		{
			if (_glowTween != null)
			{
				_glowTween.Kill(true);
			}

			// Skipped after SetUsed, so the spawner hears about each object once, either through
			// the used event or here.
			if (!_used && _bonusSpawner != null)
			{
				_bonusSpawner.ClickBonusNotUsed();
			}
		}

		public void SetBonus(IClickBonus bonus)
		{
			Bonus = bonus;
		}

		public void SetUsed()
		{
			// The used flag is set before any other work, so repeated clicks do nothing.
			if (!CanPick || _used)
			{
				return;
			}

			_used = true;
			
			// When no bonus was assigned, one is rolled at click time from the current location's
			// state.
			if (Bonus == null)
			{
				Debug.Log("Generate random bonus on use");
				Bonus = Settings.GetRandomBonus(PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name);
			}

			switch (Bonus.BonusType)
			{
				case Enums.ClickBonuses.Coins:
					var coinsBonus = (ClickBonusCoins) Bonus;
					Debug.LogFormat("Coins bonus used: {0} coins", coinsBonus.Value.ToFormattedString('.', 2));
					break;
				case Enums.ClickBonuses.Gems:
					var gemsBonus = (ClickBonusGems) Bonus;
					Debug.LogFormat("Gems bonus used: {0} gems", gemsBonus.Gems);
					break;
				case Enums.ClickBonuses.TowerX2:
					var towerBonus = (ClickBonusTower) Bonus;
					Debug.LogFormat("Tower bonus used: {0:F2}x {1}sec", towerBonus.Multiplier,
						towerBonus.DurationSeconds);
					break;
				case Enums.ClickBonuses.FastUpgrade:
					var upgradeBonus = (ClickBonusUpgrade) Bonus;
					Debug.LogFormat("Upgrade bonus used: {0}", upgradeBonus.TargetBuilding.Name);
					break;
			}

			PersistentSingleton<EventManager>.Instance.TriggerEvent(new ClickBonusUsedEvent(Bonus, transform));
			Singleton<ClickBonusSpawner>.Instance.KillObject();
		}
	}
}
