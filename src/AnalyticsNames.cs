/// <summary>
/// Builds the colon-separated event names sent to GameAnalytics as design events. Fixed names are
/// stored as static strings. The methods insert a location, a day, an enum value or an object's
/// SystemName into a fixed prefix. AnalyticsSystem uses them for the game events it listens to, and
/// the remaining names are available to other callers.
/// </summary>
public static class AnalyticsNames
{		
	public static string TimeCheat = "cheat:time";
	public static string DailyGiftMiss = "dailyGift:miss";
	public static string SoundOn = "settings:sound:on";
	public static string SoundOff = "settings:sound:off";
	public static string MusicOn = "settings:music:on";
	public static string MusicOff = "settings:music:off";
	public static string FbClick = "settings:facebook:click";
	public static string SiteClick = "settings:site:click";
	public static string MoneyRain = "bonusUsed:moneyRain";
	public static string Booster2X = "bonusUsed:booster2x";
	public static string AchievementCount = "achievements:allCount";
	public static string TowerName = "Tower";
	public static string AdRemoveClick = "store:ad_remove_click";
		
	public static string DailyGiftReceive(int day)
	{			
		return string.Format("dailyGift:received:{0}", day);
	}
		
	public static string ShareTower(string location)
	{
		return string.Format("share:tower:{0}", location);
	}

	public static string ShareCity(string location)
	{
		return string.Format("share:city:{0}", location);
	}
		
	/// <summary>
	/// The achievement's current level is part of the name, so each level reached gets its own
	/// event name rather than one shared per achievement.
	/// </summary>
	public static string AchievementReceived(Achievements.AbstractAchievement achievement)
	{			
		return string.Format("achievements:received:{0}:{1}", achievement.Data.SystemName, achievement.CurrentLevel);
	}
		
	public static string BestScore(string location)
	{			
		return string.Format("bestScore:{0}", location);
	}
		
	/// <summary>
	/// The hit type is formatted as its enum member name, so location X with HitTypes.Good gives
	/// "hits:X:Good".
	/// </summary>
	public static string HitsCount(string location, Enums.HitTypes hitType)
	{
		return string.Format("hits:{0}:{1}", location, hitType);
	}		
		
	/// <summary>
	/// Miracle buildings are grouped under the fixed segment "Wonder" instead of their location
	/// name, so one wonder gets the same name whichever location it belongs to.
	/// </summary>
	public static string BuildingUpgrade(Locations.UserBuilding building)
	{
		if (building.IsMiracle)
		{
			return string.Format("building_upgrade:{0}:{1}", "Wonder", building.Name);
		}
		return string.Format("building_upgrade:{0}:{1}", building.Location.Name, building.Name);
	}
	
	/// <summary>
	/// The source is written as its enum member name, as in HitsCount.
	/// </summary>
	public static string VideoAdShow(Enums.VideoAdSources adSource)
	{
		return string.Format("video_ad_show:{0}", adSource);
	}
	
	/// <summary>
	/// The try and success names share the item's SystemName, so attempts and completed purchases
	/// of one item can be matched.
	/// </summary>
	public static string TryToBuy(Store.StoreItem item)
	{
		return string.Format("store:buy_try:{0}", item.SystemName);
	}
	
	public static string BuySuccess(Store.StoreItem item)
	{
		return string.Format("store:buy_success:{0}", item.SystemName);
	}
	
	public static string BuyAvatar(Avatars.AvatarData avatar)
	{
		return string.Format("buy_avatar:{0}", avatar.SystemName);
	}
	
	public static string ClickBonusUsed(ClickBonuses.IClickBonus bonus)
	{
		return string.Format("clickBonus:{0}", bonus.BonusType);
	}
		
	public static string QuestComplete(Quests.AbstractQuest quest)
	{
		return string.Format("quest_complete:{0}", quest.Data.SystemName);
	}
}
