/*
 * Tracks one building's level during a run and derives its next costs, upgrade times and passive
 * income from its formula parameters. Each value is divided or multiplied by the factors that
 * SimulateModificatorSystem holds for this building. The level starts at 0 and only rises through
 * Upgrade, up to MaxLevel. Mods holds the modificators this building provides, and the first one
 * is exposed as Modificator.
 */
using System;
using System.Collections.Generic;
using Enums;
using Locations;
using Utils;

namespace Simulation
{
    public class SimulateBuilding
    {
        public readonly string Name;
        public readonly BuidingParameters Parameters;
        public List<SimulateModificator> Mods;

        public SimulateBuilding(string name, BuidingParameters parameters)
        {
            Name = name;
            Parameters = parameters;
            Level = 0;
            Mods = new List<SimulateModificator>();
        }

        public override string ToString()
        {
            return Name;
        }

        public BonusType BonusType => Parameters.BonusType;

        /// <summary>
        /// GetLocationBuildings adds the formula-based mod first, so this is that mod rather than
        /// the AutoCollect one.
        /// </summary>
        public SimulateModificator Modificator => Mods.Count == 0 ? null : Mods[0];

        public int MaxLevel => Parameters.MaxLevel;

        public int Level { get; private set; }
        public void Upgrade()
        {
            if (Level == MaxLevel)
            {
                return;
            }

            Level++;
        }

        private int GetUpgradeTime(int level)
        {
            var time = Parameters.BuildingTime.GetDoubleValue(level);
            var itemMod = SimulateModificatorSystem.GetModsValueOnBuilding(ModificatorTypes.UpgradeTime, this);
            // An UpgradeTime factor of 2 halves the time. The result is capped at int.MaxValue
            // before the cast.
            var upgradeTime = NumberFormat.ClampToMax(time / itemMod);
            if (upgradeTime >= int.MaxValue)
            {
                return int.MaxValue;
            }

            return (int) upgradeTime;
        }

        public int GetUpgradeTime()
        {
            return GetUpgradeTime(Level);
        }

        public int GetUpgradeTimeOnNextLevel()
        {
            return GetUpgradeTime(Level + 1);
        }

        private double GetCoinsCost(int level)
        {
            var coins = Parameters.PriceCoins.GetDoubleValue(level);
            var itemMod = SimulateModificatorSystem.GetModsValueOnBuilding(ModificatorTypes.BuildingCost, this);
            // A BuildingCost factor of 2 halves the price, which is then rounded down.
            return NumberFormat.ClampToMax(Math.Floor(coins / itemMod));
        }

        public double GetCoinsCost()
        {
            return GetCoinsCost(Level);
        }

        public double GetCoinsCostOnNextLevel()
        {
            return GetCoinsCost(Level + 1);
        }

        public bool AutoCollect => Parameters.AutoCollect;

        /// <summary>
        /// Auto-collect comes from the parameters or from an AutoCollect mod whose source building
        /// has a level.
        /// </summary>
        public bool AutoCollectWithMods => AutoCollect || SimulateModificatorSystem.GetAutoCollectModifier(this);

        public double Cps
        {
            get
            {
                // An unbuilt building produces nothing.
                if (Level == 0)
                {
                    return 0;
                }

                var coins = GetPassiveCoins();
                var time = GetPassiveTime();
                return NumberFormat.ClampToMax(coins / time);
            }
        }

        private double GetPassiveCoins(int level)
        {
            var coins = Parameters.PassiveCoins.GetDoubleValue(level);

            var itemMod = SimulateModificatorSystem.GetModsValueOnBuilding(ModificatorTypes.PassiveCoins, this);
            var coinsMod = SimulateModificatorSystem.GetModsValueOnBuilding(ModificatorTypes.AllCoins, this);

            // Reads the cycle time with no lower bound. A cycle under 1 second scales coins to a
            // per-second amount: 10 coins every 0.5 s becomes 20. GetPassiveTime() then reports at
            // least 1 s, so Cps is 20.
            var time = GetPassiveTime(level, double.MinValue);
            if (time < 1)
            {
                coins = (1 / time) * coins;
            }

            // The PassiveCoins and AllCoins factors apply only when their product exceeds 1.
            if (itemMod * coinsMod > 1)
            {
                coins = itemMod * (coinsMod * coins);
            }

            return NumberFormat.ClampToMax(Math.Floor(coins));
        }

        public double GetPassiveCoins()
        {
            return GetPassiveCoins(Level);
        }

        public double GetPassiveCoinsOnNextLevel()
        {
            return GetPassiveCoins(Level + 1);
        }

        private double GetPassiveTime(int level, double minValue = 1)
        {
            var time = Parameters.PassiveTime.GetDoubleValue(level);
            var itemTimeMod = SimulateModificatorSystem.GetModsValueOnBuilding(ModificatorTypes.IncomeTime, this);
            // An IncomeTime factor of 2 halves the cycle. minValue sets the floor, which is 1
            // second by default.
            time = time / itemTimeMod;
            return NumberFormat.ClampToMax(Math.Max(minValue, time));
        }

        public double GetPassiveTime(float minValue = 1)
        {
            return GetPassiveTime(Level, minValue);
        }

        public double GetPassiveTimeOnNextLevel(float minValue = 1)
        {
            return GetPassiveTime(Level + 1, minValue);
        }

    }
}
