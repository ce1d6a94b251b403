/*
 * Asset listing the locations in a reorderable array. GetByName returns the first location whose
 * Name matches exactly, or null when none does.
 */
using System;
using Malee;
using UnityEngine;

namespace Locations
{
    [Serializable]
    [CreateAssetMenu(fileName = "LocationsList", menuName = "Scriptable Objects/Locations List")]
    public class LocationsList : ScriptableObject
    {
        [Reorderable]
        public LocationsListChild Locations;
        [Serializable]
        public class LocationsListChild : ReorderableArray<LocationInfo>
        {
        }

        public LocationInfo GetByName(string name)
        {
            return Array.Find(Locations.Array, location => location.Name == name);
        }
    }
}
