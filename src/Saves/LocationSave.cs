/*
 * Saved state of one location: its capital, its best tower score and the saves of its buildings.
 */
using System;
using System.Collections.Generic;

namespace Saves
{
    [Serializable]
    public class LocationSave
    {
        public string Name;
        public double Capital;
        public int BestScore;
        public List<BuildingSave> Buildings = new List<BuildingSave>();

        /// <summary>
        /// Finds the building by exact name or appends a new entry with level 0, so callers always
        /// get an object.
        /// </summary>
        public BuildingSave GetBuilding(string name)
        {
            var building = Buildings.Find(b => b.Name == name);
            if (building == null)
            {
                building = new BuildingSave {Name = name};
                Buildings.Add(building);
            }
            return building;
        }
    }
}
