/// <summary>
/// Turns game events from the shared EventManager into GameAnalytics design events, with names
/// built by AnalyticsNames. Listeners are added in OnEnable and removed in OnDisable, and neither
/// happens in the editor. Block hits are counted per hit type from a GameStartEvent to a
/// GameOverEvent, and the three totals are sent at game over. Upgrades, achievements, click bonuses
/// and quests are forwarded as soon as they arrive. Time cheating is reported by a direct call
/// instead of an event.
/// </summary>
public class AnalyticsSystem : Utils.PersistentSingleton<AnalyticsSystem>
{		
	#region Variables

	/// <summary>
	/// Set in OnEnable. OnDisable returns early while it is still null.
	/// </summary>
	private Utils.EventManager _eventManager;
	/// <summary>
	/// These counters are reset by OnGameStart, incremented by OnBlockHit and reported by
	/// OnGameOver.
	/// </summary>
	private int _normalHits;
	private int _goodHits;
	private int _perfectHits;
		
	#endregion
	
	#region Methods
	
	private void OnEnable()
	{
		_eventManager = Utils.PersistentSingleton<Utils.EventManager>.Instance;
		// In the editor no listeners are added, so none of the handlers below run there. The
		// public OnTimeCheatingDetected has no such check.
		if (!UnityEngine.Application.isEditor)
		{
			_eventManager.AddListener<Events.AchievementCompleteEvent>(OnAchievComplete);
			_eventManager.AddListener<Events.GameStartEvent>(OnGameStart);
			_eventManager.AddListener<Events.GameOverEvent>(OnGameOver);
			_eventManager.AddListener<Events.BlockHitEvent>(OnBlockHit);
			_eventManager.AddListener<Events.BuildingUpgradeCompleteEvent>(OnBuildingUpgrade);
			_eventManager.AddListener<Events.ClickBonusUsedEvent>(OnBonusUsed);
			_eventManager.AddListener<Events.QuestCompleteEvent>(OnQuestComplete);
		}			
	}

	private void OnDisable()
	{
		if (_eventManager == null) return;
		// Uses the same editor check as OnEnable, so removals match the listeners that were added.
		if (!UnityEngine.Application.isEditor)
		{
			_eventManager.RemoveListener<Events.AchievementCompleteEvent>(OnAchievComplete);
			_eventManager.RemoveListener<Events.GameStartEvent>(OnGameStart);
			_eventManager.RemoveListener<Events.GameOverEvent>(OnGameOver);
			_eventManager.RemoveListener<Events.BlockHitEvent>(OnBlockHit);
			_eventManager.RemoveListener<Events.BuildingUpgradeCompleteEvent>(OnBuildingUpgrade);
			_eventManager.RemoveListener<Events.ClickBonusUsedEvent>(OnBonusUsed);
			_eventManager.RemoveListener<Events.QuestCompleteEvent>(OnQuestComplete);
		}			
	}

	#region Game Events

	private void OnGameStart(Events.GameStartEvent e)
	{
		_normalHits = 0;
		_goodHits = 0;
		_perfectHits = 0;			
	}

	private void OnGameOver(Events.GameOverEvent e)
	{
		// With a continue nothing is sent and the counters are kept. They are then reported at a
		// later game over without a continue, unless a GameStartEvent resets them first.
		if (e.ContinueUsed) return;
		// The location name is read when the game ends, so all three totals are filed under the
		// location current at that moment.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.HitsCount(Utils.PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name, Enums.HitTypes.Normal),
			_normalHits);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.HitsCount(Utils.PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name, Enums.HitTypes.Good),
			_goodHits);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.HitsCount(Utils.PersistentSingleton<DataShareSystem>.Instance.CurrentLocation.Name, Enums.HitTypes.Perfect),
			_perfectHits);
	}

	private void OnBlockHit(Events.BlockHitEvent e)
	{
		// Hit types other than these three are not counted.
		switch (e.HitType)
		{
			case Enums.HitTypes.Normal:
				_normalHits++;
				break;
			case Enums.HitTypes.Good:
				_goodHits++;
				break;
			case Enums.HitTypes.Perfect:
				_perfectHits++;
				break;				
		}
	}

	private void OnBuildingUpgrade(Events.BuildingUpgradeCompleteEvent e)
	{
		// The value sent is the number of levels gained, so an upgrade from level 2 to level 5
		// sends 3.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.BuildingUpgrade(e.Building),
			e.LevelNew - e.LevelOld);
	}

	private void OnAchievComplete(Events.AchievementCompleteEvent e)
	{
		// Сколько всего получено уровней ачивок
		var allLevelCount = 0;
		foreach (var achievement in Utils.PersistentSingleton<Achievements.AchievementSystem>.Instance.ActiveAchievements)
		{
			allLevelCount += achievement.CurrentLevel;
		}
		// Sends 1 for the specific achievement and level, then the running total. For example,
		// active achievements at levels 1, 2 and 3 send 6.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.AchievementReceived(e.Achievement),
			1);
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.AchievementCount,
			allLevelCount);
	}

	private void OnBonusUsed(Events.ClickBonusUsedEvent e)
	{
		// Sent without a value, unlike the other events in this class.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.ClickBonusUsed(e.Bonus));
	}
		
	#endregion

	#region Common Events

	public void OnTimeCheatingDetected()
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(
			AnalyticsNames.TimeCheat,
			1);
	}
		
	private void OnQuestComplete(Events.QuestCompleteEvent e)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent(AnalyticsNames.QuestComplete(e.Quest));
	}
		
	#endregion

	#endregion

}
