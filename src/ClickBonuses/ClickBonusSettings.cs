/*
 * Tunes when click bonuses may appear and what they give, and rolls a bonus for a location.
 * GetRandomBonus scans the player's buildings once, then picks a type by weighted chance from the
 * types that apply. Coins need an income of at least 1 per second, and a fast upgrade needs a
 * building with a long upgrade still running. The Get...Bonus helpers turn the configured ranges
 * into concrete bonus objects.
 */
using System;
using System.Collections.Generic;
using Enums;
using Locations;
using UnityEngine;
using Utils;

namespace ClickBonuses
{
    [Serializable]
    [CreateAssetMenu(fileName = "ClickBonusSettings", menuName = "Scriptable Objects/Click Bonus Settings")]
    public class ClickBonusSettings : ScriptableObject
    {
        [Tooltip("Минимальный престиж, при котором начинают вылетать бонусы")]
        public int MinPrestige;

        [Header("Time")]
        [Tooltip("Через какое время может выпасть бонус, от, в минутах")]
        public float RandomMinutesFrom;
        [Tooltip("Через какое время может выпасть бонуc, до, в минутах")]
        public float RandomMinutesTo;

        [Header("Gems")]
        [Tooltip("Кристаллов за бонус, от")]
        public int GemsFrom;
        [Tooltip("Кристаллов за бонус, до")]
        public int GemsTo;

        [Header("Coins")]
        [Tooltip("Сумма бонуса = CoinsSeconds * City CPS")]
        public int CoinsSeconds;

        [Header("Tower modifier")]
        [Tooltip("Значение модификатора дохода с башни, от")]
        public int TowerModifierValueFrom;
        [Tooltip("Значение модификатора дохода с башни, до")]
        public int TowerModifierValueTo;
        [Tooltip("Продолжительность действия бонуса, сек")]
        public int TowerBonusDuration;

        [Header("Chances")] 
        [Tooltip("Шанс выпадения бонуса на кристаллы")]
        public float GemsBonusChance;
        [Tooltip("Шанс выпадения бонуса на монеты")]
        public float CoinsBonusChance;
        [Tooltip("Шанс выпадения бонуса на бонусный доход в башне")]
        public float TowerBonusChance;
        [Tooltip("Шанс выпадения бонуса на мгновенный апгрейд")]
        public float UpgradeBonusChance;

        public IClickBonus GetRandomBonus(string location)
        {
            IClickBonus result;
            
            // Income is summed only over passive-income buildings that auto-collect with
            // modifiers; this sum sizes the coin bonus.
            double cps = 0;
            var buildings = PersistentSingleton<BuildingsPool>.Instance.GetUserBuildingsByLocation(location);
            var longUpgradeBuildings = new List<UserBuilding>();
            foreach (var userBuilding in buildings)
            {
                // Only upgrades with more time left than the free-upgrade threshold are collected
                // as targets for the upgrade bonus.
                if (userBuilding.UpgradeComponent.UpgradeInProgress && 
                    userBuilding.UpgradeComponent.TimeLeft > userBuilding.UpgradeComponent.SecToFreeUpgrade)
                {
                    longUpgradeBuildings.Add(userBuilding);
                }
                
                if (userBuilding.BonusType != BonusType.PassiveIncome)
                    continue;
                
                if (!userBuilding.PassiveComponent.AutoCollectWithMods)
                    continue;

                cps += userBuilding.PassiveComponent.Cps;
            }

            var noIncome = cps < 1;
            var noBuildings = longUpgradeBuildings.Count == 0;
            
            // Each branch lays the allowed chances end to end and rolls once over their total.
            // Example with income and no long upgrades: gems 0.2, coins 0.5 and tower 0.3 give
            // bounds 0.2, 0.7 and 1.0. A roll of 0.1 gives gems, 0.4 gives coins and 0.8 gives
            // tower.
            if (noIncome && noBuildings)
            {
                var gemsEnd = GemsBonusChance;
                var towerEnd = gemsEnd + TowerBonusChance;

                // Unity's float Range can return its upper bound itself, and that value falls into
                // the last else branch.
                var random = UnityEngine.Random.Range(0f, towerEnd);
                if (random < gemsEnd)
                {
                    result = GetGemsBonus();
                }
                else
                {
                    result = GetTowerBonus();
                }
            }
            else if (noIncome)
            {
                var gemsEnd = GemsBonusChance;
                var towerEnd = gemsEnd + TowerBonusChance;
                var upgradeEnd = towerEnd + UpgradeBonusChance;

                var random = UnityEngine.Random.Range(0f, upgradeEnd);
                if (random < gemsEnd)
                {
                    result = GetGemsBonus();
                }
                else if (random < towerEnd)
                {
                    result = GetTowerBonus();
                }
                else
                {
                    result = GetUpgradeBonus(longUpgradeBuildings);
                }
            }
            else if (noBuildings)
            {
                var gemsEnd = GemsBonusChance;
                var coinsEnd = gemsEnd + CoinsBonusChance;
                var towerEnd = coinsEnd + TowerBonusChance;

                var random = UnityEngine.Random.Range(0f, towerEnd);
                if (random < gemsEnd)
                {
                    result = GetGemsBonus();
                }
                else if (random < coinsEnd)
                {
                    result = GetCoinsBonus(cps);
                }
                else
                {
                    result = GetTowerBonus();
                }
            }
            else
            {
                var gemsEnd = GemsBonusChance;
                var coinsEnd = gemsEnd + CoinsBonusChance;
                var towerEnd = coinsEnd + TowerBonusChance;
                var upgradeEnd = towerEnd + UpgradeBonusChance;

                var random = UnityEngine.Random.Range(0f, upgradeEnd);
                if (random < gemsEnd)
                {
                    result = GetGemsBonus();
                }
                else if (random < coinsEnd)
                {
                    result = GetCoinsBonus(cps);
                }
                else if (random < towerEnd)
                {
                    result = GetTowerBonus();
                }
                else
                {
                    result = GetUpgradeBonus(longUpgradeBuildings);
                }
            }

            return result;
        }
        
        public ClickBonusGems GetGemsBonus()
        {
            // The integer Range excludes its upper bound, so adding 1 makes GemsTo reachable.
            // GemsFrom 5 and GemsTo 10 give 5 to 10.
            var gems = UnityEngine.Random.Range(GemsFrom, GemsTo + 1);
            return new ClickBonusGems(gems);
        }

        public ClickBonusCoins GetCoinsBonus(double cps)
        {
            // Pays the income of CoinsSeconds seconds. For example, 60 seconds at 2.5 per second
            // gives 150 coins.
            var coins = CoinsSeconds * cps;
            return new ClickBonusCoins(coins);
        }

        public ClickBonusTower GetTowerBonus()
        {
            // The modifier is drawn as a whole number including both ends, then stored as a float
            // multiplier.
            float modifier = UnityEngine.Random.Range(TowerModifierValueFrom, TowerModifierValueTo + 1);
            return new ClickBonusTower(modifier, TowerBonusDuration);
        }

        public ClickBonusUpgrade GetUpgradeBonus(List<UserBuilding> buildings)
        {
            // Picks uniformly among the long-upgrade buildings collected by GetRandomBonus.
            var randomIndex = UnityEngine.Random.Range(0, buildings.Count);
            return new ClickBonusUpgrade(buildings[randomIndex]);
        }
    }
}
