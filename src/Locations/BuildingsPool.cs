/*
 * Builds the UserBuilding components of a location once per location name and caches the list for
 * later calls. The location is found by name in ScoreSystem's locations list. Each building it
 * offers gets its own child GameObject and is paired, by name, with its entry in the
 * BuildingParams resource.
 */
using System;
using System.Collections.Generic;
using Utils;
using UnityEngine;

namespace Locations
{
    /// <summary>
    /// Makes a location's buildings once, from the locations list and the building parameters.
    /// </summary>
    public class BuildingsPool : PersistentSingleton<BuildingsPool>
    {
        /// <summary>
        /// Keyed by location name; once an entry exists, even an empty list, it is returned as is
        /// and never rebuilt.
        /// </summary>
        private readonly Dictionary<string, List<UserBuilding>> _buildings = new Dictionary<string, List<UserBuilding>>();

        public List<UserBuilding> GetUserBuildingsByLocation(string location)
        {
            if (_buildings.TryGetValue(location, out var buildings))
            {
                return buildings;
            }
            buildings = new List<UserBuilding>();
            var info = PersistentSingleton<ScoreSystem>.Instance.LocationsList.GetByName(location);
            var parameters = ResourceLoader.GetData<BuildingParams>("BuildingParams");
            // An unknown location leaves the list empty, and that empty list is still cached.
            if (info != null)
            {
                foreach (var building in info.AvailableBuildings.Buildings.Array)
                {
                    var go = new GameObject(building.Name);
                    go.transform.SetParent(transform);
                    var userBuilding = go.AddComponent<UserBuilding>();
                    // Array.Find gives null when no parameters entry has the same name, and Init
                    // stores that null unchanged.
                    userBuilding.Init(building, info, Array.Find(parameters.Buildings, p => p.Building.Name == building.Name));
                    buildings.Add(userBuilding);
                }
            }
            _buildings.Add(location, buildings);
            return buildings;
        }
    }
}
