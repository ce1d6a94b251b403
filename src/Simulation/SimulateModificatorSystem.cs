/*
 * Keeps every active multiplier in one static registry grouped by type, shared by all simulation
 * code and kept across runs until Clear. Queries multiply the values of the matching mods.
 * Location queries use only untargeted mods, and building queries also use mods targeted at that
 * building by name. A type with no mods yields 1, the neutral factor.
 */
using System;
using System.Collections.Generic;
using Enums;
using Utils;

namespace Simulation
{
    public static class SimulateModificatorSystem
    {
        private static Dictionary<ModificatorTypes, List<SimulateModificator>> _mods =
            new Dictionary<ModificatorTypes, List<SimulateModificator>>();

        public static void AddMod(SimulateModificator mod)
        {
            if (!_mods.ContainsKey(mod.Type))
            {
                _mods.Add(mod.Type, new List<SimulateModificator>());
            }

            _mods[mod.Type].Add(mod);
        }

        public static void RemoveMod(SimulateModificator mod)
        {
            if (_mods.ContainsKey(mod.Type))
            {
                _mods[mod.Type].Remove(mod);
            }
        }

        public static void Clear()
        {
            _mods.Clear();
        }

        /// <summary>
        /// Example: untargeted values 1.1 and 1.234 multiply to 1.3574, which rounds to 1.36.
        /// Targeted mods are ignored.
        /// </summary>
        public static double GetModsValueOnLocation(ModificatorTypes modType)
        {
            double res = 1;
            if (!_mods.ContainsKey(modType))
            {
                return res;
            }

            foreach (var mod in _mods[modType])
            {
                if (mod.TargetBuilding == null)
                {
                    res = res * mod.GetValue();
                }
            }

            return NumberFormat.ClampToMax(Math.Round(res, 2));
        }

        /// <summary>
        /// Example: an untargeted factor of 1.5 and a factor of 2 targeted at this building's name
        /// give 3.
        /// </summary>
        public static double GetModsValueOnBuilding(ModificatorTypes modType, SimulateBuilding building)
        {
            double res = 1;
            if (!_mods.ContainsKey(modType))
            {
                return res;
            }

            foreach (var mod in _mods[modType])
            {
                if (mod.TargetBuilding == null ||
                    string.Equals(mod.TargetBuilding.Name, building.Name))
                {
                    res = res * mod.GetValue();
                }
            }

            return NumberFormat.ClampToMax(Math.Round(res, 2));
        }

        /// <summary>
        /// Counts a mod only if its source building exists and has reached level 1.
        /// </summary>
        public static bool GetAutoCollectModifier(SimulateBuilding building)
        {
            if (!_mods.ContainsKey(ModificatorTypes.AutoCollect))
            {
                return false;
            }

            foreach (var mod in _mods[ModificatorTypes.AutoCollect])
            {
                if (mod.TargetBuilding == null ||
                    string.Equals(mod.TargetBuilding.Name, building.Name))
                {
                    if (mod.SourceBuilding != null && mod.SourceBuilding.Level > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it alter the registry.
        /// </summary>
        public static Dictionary<ModificatorTypes, List<SimulateModificator>> GetAllMods()
        {
            return _mods;
        }


        /// <summary>
        /// Returns the live list when the type exists. Otherwise it returns a new empty list that
        /// is not stored.
        /// </summary>
        public static List<SimulateModificator> GetModsByType(ModificatorTypes modType)
        {
            if (_mods.ContainsKey(modType))
            {
                return _mods[modType];
            }

            return new List<SimulateModificator>();
        }
    }
}
