using Events;
using Locations;
using Saves;
using UnityEngine;
using Utils;

/// <summary>
/// What the scenes share: the current location and the swap to a save loaded from the cloud.
/// </summary>
public class DataShareSystem : PersistentSingleton<DataShareSystem>
{
    /// <summary>
    /// The save's current location, else the first one.
    /// </summary>
    public LocationInfo CurrentLocation
    {
        get
        {
            var locations = PersistentSingleton<ScoreSystem>.Instance.LocationsList;
            var current = locations.GetByName(PersistentSingleton<SaveSystem>.Instance.GetLastSave().CurrentLocation);
            return current != null ? current : locations.Locations.Array[0];
        }
    }

    /// <summary>
    /// The given save replaces the local one and is written; every system reads it from then on.
    /// </summary>
    public void ResetGameWithSave(OnlineSaveData save)
    {
        Debug.Log("The game continues from the cloud save");
        PersistentSingleton<SaveSystem>.Instance.ReplaceSave(save);
        // The name label shows the save's name, as after a start with that save.
        PersistentSingleton<EventManager>.Instance.TriggerEvent(new DisplayNameChanged(save.PlayerDisplayName));
    }
}
