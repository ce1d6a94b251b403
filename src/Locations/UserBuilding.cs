/*
 * One building of a location, as a component. Init copies the name and miracle flag, keeps the
 * location and parameters, and creates the upgrade and passive-income helpers, which read back
 * through this object. Level and SaveData are not cached.
 */
using Enums;
using Saves;
using UnityEngine;
using Utils;

namespace Locations
{
    /// <summary>
    /// A building of the player's city: its parameters, and its level and upgrade from the save.
    /// </summary>
    public class UserBuilding : MonoBehaviour
    {
        public string Name;
        public bool IsMiracle;
        public LocationInfo Location;
        public BuidingParameters Parameters;
        public UpgradeComponent UpgradeComponent;
        public PassiveComponent PassiveComponent;

        public BonusType BonusType => Parameters.BonusType;

        public int Level => SaveData.Level;

        /// <summary>
        /// Each read looks up this building under its location in the current save and adds an
        /// entry when it is missing. Init must run first, because the lookup uses Location.Name and
        /// Name.
        /// </summary>
        public BuildingSave SaveData => PersistentSingleton<SaveSystem>.Instance.GetLastSave().GetLocation(Location.Name).GetBuilding(Name);

        public void Init(BuildingData building, LocationInfo location, BuidingParameters parameters)
        {
            Name = building.Name;
            IsMiracle = building.IsMiracle;
            Location = location;
            Parameters = parameters;
            UpgradeComponent = new UpgradeComponent(this);
            PassiveComponent = new PassiveComponent(this);
        }
    }
}
