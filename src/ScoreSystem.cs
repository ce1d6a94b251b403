/*
 * Derives crowns from saved capital: each location is worth log10 of its capital, and AllCrowns
 * sums this over the locations list. The list comes from the inspector or, when unset, from the
 * LocationsList resource on Awake. Reading a location creates its save entry when it is missing.
 */
using System;
using Locations;
using Saves;
using Utils;

/// <summary>
/// Crowns (prestige) per location: log10 of the location's capital, 0 below 1 coin.
/// </summary>
public class ScoreSystem : PersistentSingleton<ScoreSystem>
{
    public LocationsList LocationsList;

    public override void Awake()
    {
        base.Awake();
        if (LocationsList == null)
        {
            LocationsList = ResourceLoader.GetData<LocationsList>("LocationsList");
        }
    }

    public double AllCrowns
    {
        get
        {
            double crowns = 0;
            foreach (var location in LocationsList.Locations.Array)
            {
                crowns += GetCrowns(location.Name);
            }
            return crowns;
        }
    }

    public double GetCrowns(string location)
    {
        var capital = PersistentSingleton<SaveSystem>.Instance.GetLastSave().GetLocation(location).Capital;
        // For example, a capital of 1000 gives 3 crowns, while 0.5 gives 0 rather than a negative
        // log.
        return capital < 1 ? 0 : Math.Log10(capital);
    }

    public int GetBestScore(string location)
    {
        return PersistentSingleton<SaveSystem>.Instance.GetLastSave().GetLocation(location).BestScore;
    }
}
