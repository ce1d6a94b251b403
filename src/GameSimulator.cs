/*
 * Runs a step-by-step economy simulation of one location during Unity play mode and writes the
 * results to a CSV file. SimulateCoroutine drives the loop, and each pass is one prestige level:
 * it grants the coins needed for the next level and reads the crowns from SimulateScore. It then
 * optionally adds the X2 booster and location improvements, spends coins on building upgrades, and
 * appends one report line. Buildings, improvements and the booster all register multipliers in the
 * static SimulateModificatorSystem, which changes building costs, times and income, so
 * SimulateCoroutine clears it when it starts and when it finishes. GetCsvTitle and GetDataLine
 * must emit the same columns in the same order under the same flags. The report is saved when the
 * loop ends or when StopSimulation cancels the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Locations;
using Simulation;
using UnityEngine;
using Enums;
using Utils;

public class GameSimulator : MonoBehaviour
{
    /// <summary>
    /// Direction in which SortBuildings orders buildings by their next-level coin cost.
    /// </summary>
    public enum Order
    {
        Asc,
        Desc,
    }

    [NonSerialized]
    public BuildingParams BuildingParams;

    [NonSerialized]
    public LocationsList LocationsList;

    [Space]
    [LocationsDropdown]
    public string LocationName;

    /// <summary>
    /// MaxPrestige bounds this value in the inspector, and the loop also breaks once prestige
    /// reaches MaxPrestige.
    /// </summary>
    [Range(1, MaxPrestige), Tooltip("До какого уровня престижа проводим симуляцию")]
    public int TargetPrestige = 10;

    [Space, Tooltip("Среднее кол-во денег за башню без учета модификаторов")]
    public double CoinsByTowerGame = 1000;

    [Tooltip("Среднее время игры в башню")]
    public int TowerAverageTime = 15;

    [Tooltip("Первым всегда апгрейдить главное здание")]
    public bool UpgradeTowerFirst = false;

    [Tooltip("Время бесплатного апгрейда за кристаллы")]
    public int FreeUpgradeSec = 60;

    [Tooltip("Выбирать здание по стоимости в порядке возрастания/убывания")]
    public Order BuildingPricePriotity;

    [Tooltip("Учитывать улучшения при расчетах")]
    public bool CalcWithImprovements = true;

    /// <summary>
    /// Takes effect only when UseX2Booster is true. The booster is added once, on the first level
    /// whose current prestige is at least this value.
    /// </summary>
    [Tooltip("Использовать X2 бустер начиная с заданного уровня престижа")]
    public int UseX2OnPrestige = 1;
    public bool UseX2Booster = false;

    /// <summary>
    /// If the two characters \t are typed in the inspector, the run replaces them with a real tab
    /// at start.
    /// </summary>
    [Space, Tooltip("Разделитель в csv файле")]
    public string CsvDelimiter = ";";

    [Tooltip("Пусть для сохранения результатов, если пусто, то в persistentDataPath")]
    public string SavePath = string.Empty;

    [Tooltip("Автоматически открыть результаты после завершения симуляции")]
    public bool OpenFileAfterComplete = true;

    [Tooltip("Выходить из симулятора по завершению симуляции")]
    public bool QuitOnComplete = true;

    [Tooltip("Компактная версия отчёта только с важными колонками")]
    public bool UseCompactReport = true;

    [Tooltip("Показывать в результатах все модификаторы по уровням")]
    public bool ShowModifiers = false;

    [Tooltip("Запуск симуляции на старте")]
    public bool GenerateOnStart = true;

    /// <summary>
    /// Holds the same SimulateBuilding objects as _buildingsToUpgrade but in location order, so the
    /// report columns stay fixed while the other list is re-sorted.
    /// </summary>
    private List<SimulateBuilding> _titlesBuildings;
    /// <summary>
    /// Re-sorted before each upgrade. Its order decides which building gets coins first.
    /// </summary>
    private List<SimulateBuilding> _buildingsToUpgrade;
    /// <summary>
    /// Total upgrade seconds per building name for the current level only. UpgradeBuildings
    /// rebuilds it, and the full report reads it.
    /// </summary>
    private Dictionary<string, long> _upgradeTime;

    /// <summary>
    /// The whole report is built in memory, so StopSimulation can save the lines produced so far.
    /// </summary>
    private string _csv = string.Empty;

    private SimulateScore _score;
    private double _totalTime;
    private double _totalAutocollectTime;

    /// <summary>
    /// Running total of tower games across all levels, divided by prestige for the average column.
    /// </summary>
    private double _totalGamesCount;
    private int _nextImprovementIndex;
    private float _startTime;

    private const int MaxPrestige = 250;
    private bool _x2Used;
    /// <summary>
    /// Indexed by ImprovementData.Index. An entry becomes true once that improvement's modificator
    /// is added, so no improvement is applied twice.
    /// </summary>
    private bool[] _improvements;
    public bool IsRunning { get; private set; }

    /// <summary>
    /// Loads data only when a field is still null, so references assigned earlier are kept.
    /// SimulateCoroutine calls this again, so a run always has data.
    /// </summary>
    private void Awake()
    {
        IsRunning = false;
        _nextImprovementIndex = 0;

        if (LocationsList == null)
        {
            LocationsList = Utils.ResourceLoader.GetData<LocationsList>("LocationsList");
        }

        if (BuildingParams == null)
        {
            BuildingParams = Utils.ResourceLoader.GetData<BuildingParams>("BuildingParams");
        }
    }

    private void Start()
    {
        if (GenerateOnStart)
        {
            Simulate();
        }
    }

    public void Simulate()
    {
        // Coroutines and realtime tracking work only while the player is running.
        if (!Application.isPlaying)
        {
            Debug.LogError("Simulation working only in play mode");
            return;
        }

        _startTime = UnityEngine.Time.realtimeSinceStartup;
        StartCoroutine(SimulateCoroutine());
    }

    /// <summary>
    /// Cancels the coroutine mid-loop and saves the partial report. The modificator registry keeps
    /// its state until the next run clears it.
    /// </summary>
    public void StopSimulation()
    {
        StopAllCoroutines();

        IsRunning = false;

        try
        {
            var path = SaveToFile(_csv);

            if (OpenFileAfterComplete)
            {
                Application.OpenURL(path);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        var time = UnityEngine.Time.realtimeSinceStartup - _startTime;
        Debug.LogFormat("Simulation time: {0}", TimeHelper.FormatTime(time, false));
    }

    /// <summary>
    /// Each loop pass yields once, so Unity renders a frame between levels and StopSimulation can
    /// interrupt between them.
    /// </summary>
    public IEnumerator SimulateCoroutine()
    {
        Awake();
        IsRunning = true;

        var location = LocationsList.GetByName(LocationName);
        if (location == null)
        {
            Debug.LogErrorFormat("Select location");

            yield break;
        }

        if (CsvDelimiter == @"\t")
        {
            CsvDelimiter = "\t";
        }

        _score = new SimulateScore();
        _totalTime = 0;
        _totalAutocollectTime = 0;
        _totalGamesCount = 0;
        // The registry is static and would otherwise still hold mods from an earlier run. It must
        // be cleared before GetLocationBuildings registers building modifiers.
        SimulateModificatorSystem.Clear();

        GetLocationBuildings(location);
        _improvements = new bool[location.Improvements.Improvements.Length];
        for (var i = 0; i < _improvements.Length; i++)
        {
            _improvements[i] = false;
        }

        _csv = GetCsvTitle();

        _x2Used = false;

        float currentPrestige = 0;

        var targetPrestige = 1;
        // The first pass grants 10^1 = 10 coins.
        double needCoinsForNextPrestige = Math.Pow(10, targetPrestige);

        var forceStop = false;
        while (currentPrestige <= TargetPrestige && !forceStop)
        {
            try
            {
                _score.AddCoins(needCoinsForNextPrestige);

                // Crowns are computed by SimulateScore from the coins added so far.
                currentPrestige = _score.GetCrowns();

                if (currentPrestige >= MaxPrestige)
                {
                    break;
                }

                targetPrestige = Mathf.FloorToInt(currentPrestige) + 1;
                // Example: at prestige 3.4 the target is 4, so the next pass grants 10^4 = 10000
                // minus the score's Capital.
                needCoinsForNextPrestige = NumberFormat.ClampToMax(Math.Pow(10, targetPrestige) - _score.Capital);

                // Adds an AllCoins multiplier of 2 with no source and no target, so it applies to
                // the whole location for the rest of the run.
                if (UseX2Booster && !_x2Used && currentPrestige >= UseX2OnPrestige)
                {
                    _x2Used = true;
                    var modificator = new SimulateModificator();
                    modificator.Init(2, null, ModificatorTypes.AllCoins, null, null);
                    SimulateModificatorSystem.AddMod(modificator);
                }

                if (CalcWithImprovements)
                {
                    ActivateImprovements(location, currentPrestige);
                }

                UpgradeBuildings(location);

                // A second pass is needed because ActivateImprovement skips improvements whose
                // target building is still level 0 without marking them. Buildings upgraded just
                // before can now receive those improvements.
                if (CalcWithImprovements)
                {
                    ActivateImprovements(location, currentPrestige);
                }

                // The report line shows the state after this level's upgrades.
                _csv += GetDataLine(currentPrestige, location, needCoinsForNextPrestige);

                Debug.LogFormat("Simulation level {0:F0} complete", currentPrestige);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                forceStop = true;
            }

            yield return null;
        }

        Debug.Log("Simulation complete!");
        SimulateModificatorSystem.Clear();
        _buildingsToUpgrade.Clear();
        _titlesBuildings.Clear();
        // Resets the score's coins to zero once the run is over.
        _score.RemoveCoins(_score.Coins);

        IsRunning = false;

        try
        {
            var path = SaveToFile(_csv);

            if (OpenFileAfterComplete)
            {
                Application.OpenURL(path);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        var time = UnityEngine.Time.realtimeSinceStartup - _startTime;
        Debug.LogFormat("Simulation time: {0}", TimeHelper.FormatTime(time, false));

        if (QuitOnComplete)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Header columns must match GetDataLine exactly. Modifier buildings add only a _value column,
    /// and only in the full report. ShowModifiers cells get no header.
    /// </summary>
    private string GetCsvTitle()
    {
        var titles = new List<string>();
        titles.Add("prestige");
        titles.Add("tower games");
        titles.Add("avg tower games");
        if (!UseCompactReport)
        {
            titles.Add("tower time");
            titles.Add("autocollect time");
        }

        titles.Add("tower ratio");

        if (!UseCompactReport)
        {
            titles.Add("sum time");
            titles.Add("total autocollect time");
            titles.Add("total sum time");
        }

        foreach (var building in _titlesBuildings)
        {
            titles.Add(building.Name + "_lvl");

            if (building.BonusType == BonusType.PassiveIncome)
            {
                if (!UseCompactReport)
                {
                    titles.Add(building.Name + "_value");
                    titles.Add(building.Name + "_cps");
                }

                titles.Add(building.Name + "_ratio");
            }
            else if (building.BonusType == BonusType.Modifier)
            {
                if (!UseCompactReport)
                {
                    titles.Add(building.Name + "_value");
                }
            }

            if (!UseCompactReport)
            {
                titles.Add(building.Name + "_upgradeTime");
                titles.Add(building.Name + "_nextLvlTime");
                titles.Add(building.Name + "_cost");
            }
        }

        var csvLine = string.Join(CsvDelimiter, titles.ToArray()) + "\r\n";
        return csvLine;
    }

    /// <summary>
    /// nextPrestige receives the current prestige from the loop, and it is the divisor for the
    /// average-games column.
    /// </summary>
    private string GetDataLine(float nextPrestige, LocationInfo location, double needCoinsForNextPrestige)
    {
        needCoinsForNextPrestige = NumberFormat.ClampToMax(needCoinsForNextPrestige);

        var towerCoinsMod = SimulateModificatorSystem.GetModsValueOnLocation(ModificatorTypes.TowerCoins);
        var allCoinsMod = SimulateModificatorSystem.GetModsValueOnLocation(ModificatorTypes.AllCoins);
        // Example: TowerCoins 1.5, AllCoins 2 and CoinsByTowerGame 1000 give 3000 coins per tower
        // game. Divided by TowerAverageTime 15, that is 200 coins per second.
        var coinsByTowerGame = NumberFormat.ClampToMax(towerCoinsMod * allCoinsMod * CoinsByTowerGame);

        var cpsByTower = coinsByTowerGame / TowerAverageTime;
        double cps = 0;

        var cpsByBuildings = new Dictionary<SimulateBuilding, double>();
        // Only passive-income buildings that auto-collect, through their parameters or an active
        // AutoCollect mod, count toward passive cps.
        foreach (var userBuilding in _buildingsToUpgrade)
        {
            if (userBuilding.BonusType != BonusType.PassiveIncome)
            {
                continue;
            }

            if (!userBuilding.AutoCollectWithMods)
            {
                continue;
            }

            var passiveBuildingCps = userBuilding.Cps;
            cpsByBuildings.Add(userBuilding, passiveBuildingCps);
            cps = cps + passiveBuildingCps;
        }

        cps = NumberFormat.ClampToMax(cps);

        // Numbers

        var towerGames = Math.Ceiling(needCoinsForNextPrestige / coinsByTowerGame);
        // towerGames rounds up: needing 25500 coins at 1000 per game takes 26 games.
        _totalGamesCount = NumberFormat.ClampToMax(_totalGamesCount + towerGames);

        var towerGamesCountAvg = _totalGamesCount / nextPrestige;

        // Stays 0 when no building produces passive income, instead of dividing by zero.
        var autoCollectTime = cps > 0 ? needCoinsForNextPrestige / cps : 0;
        var towerTime = NumberFormat.ClampToMax(TowerAverageTime * towerGames);

        var sumCps = NumberFormat.ClampToMax(cps + cpsByTower);
        // Time needed when tower play and passive income run together.
        var totalTime = needCoinsForNextPrestige / sumCps;
        // Example: 200 cps from the tower against 50 passive cps gives a ratio of 4.00x. It is 0
        // when there is no passive income.
        var towerRatio = cps > 0 ? cpsByTower / cps : 0;

        _totalAutocollectTime = NumberFormat.ClampToMax(_totalAutocollectTime + autoCollectTime);
        _totalTime = NumberFormat.ClampToMax(_totalTime + totalTime);

        //Строка CSV
        var csv = new List<string>
        {
            Mathf.FloorToInt(nextPrestige).ToString("F0"),
            towerGames.ToFormattedString('.', 0),
            towerGamesCountAvg.ToFormattedString('.', 0),
        };
        if (!UseCompactReport)
        {
            csv.Add(TimeHelper.FormatTime(towerTime, true));
            csv.Add(TimeHelper.FormatTime(autoCollectTime, true));
        }

        csv.Add(towerRatio.ToFormattedString('.', 2) + "x");
        if (!UseCompactReport)
        {
            csv.Add(TimeHelper.FormatTime(totalTime, true));
            csv.Add(TimeHelper.FormatTime(_totalAutocollectTime, true));
            csv.Add(TimeHelper.FormatTime(_totalTime, true));
        }

        // Walks buildings in header order, not in upgrade order.
        foreach (var userBuilding in _titlesBuildings)
        {
            csv.Add(userBuilding.Level.ToString());

            if (userBuilding.BonusType == BonusType.Modifier)
            {
                var modValue = 1d;

                var mods = new List<SimulateModificator>();
                // A TowerCoins building shows the product of every TowerCoins and AllCoins mod,
                // including the booster and improvements, not just its own.
                if (userBuilding.Parameters.ModificatorType == ModificatorTypes.TowerCoins)
                {
                    var towerCoinsMods = SimulateModificatorSystem.GetModsByType(ModificatorTypes.TowerCoins);

                    var allCoinsMods = SimulateModificatorSystem.GetModsByType(ModificatorTypes.AllCoins);

                    foreach (var mod in towerCoinsMods)
                    {
                        mods.Add(mod);
                    }

                    foreach (var mod in allCoinsMods)
                    {
                        mods.Add(mod);
                    }
                }
                else if (userBuilding.Parameters.ModificatorType == ModificatorTypes.IncomeTime)
                {
                    var incomeTimeMods = SimulateModificatorSystem.GetModsByType(ModificatorTypes.IncomeTime);
                    // Modificator is the first mod registered for the building. When it has a
                    // target, only IncomeTime mods aimed at that same building object are
                    // multiplied.
                    if (userBuilding.Modificator.TargetBuilding == null)
                    {
                        foreach (var mod in incomeTimeMods)
                        {
                            mods.Add(mod);
                        }
                    }
                    else
                    {
                        foreach (var mod in incomeTimeMods)
                        {
                            if (mod.TargetBuilding == userBuilding.Modificator.TargetBuilding)
                            {
                                mods.Add(mod);
                            }
                        }
                    }
                }

                foreach (var mod in mods)
                {
                    modValue *= mod.GetValue();
                }

                modValue = NumberFormat.ClampToMax(modValue);
                if (!UseCompactReport)
                {
                    csv.Add(modValue.ToFormattedString('.', 2) + "x");
                }
            }
            else if (userBuilding.BonusType == BonusType.PassiveIncome)
            {
                var coins = $"{userBuilding.GetPassiveCoins().ToFormattedString('.', 2)}/{userBuilding.GetPassiveTime():F2}s";
                var cpsText = "0";
                var cpsRatio = "0%";
                // The share of total passive cps that this building provides.
                if (cpsByBuildings.ContainsKey(userBuilding) && cpsByBuildings[userBuilding] > 0)
                {
                    cpsText = cpsByBuildings[userBuilding].ToFormattedString('.', 2);
                    cpsRatio = (cpsByBuildings[userBuilding] / cps * 100).ToString("F2") + "%";
                }

                if (!UseCompactReport)
                {
                    csv.Add(coins);
                    csv.Add(cpsText);
                }

                csv.Add(cpsRatio);
            }

            if (!UseCompactReport)
            {
                // The key always exists because UpgradeBuildings adds every building name before
                // each report line.
                csv.Add(TimeHelper.FormatTime(_upgradeTime[userBuilding.Name], false));
                csv.Add(TimeHelper.FormatTime(userBuilding.GetUpgradeTimeOnNextLevel(), false));
                csv.Add(userBuilding.GetCoinsCostOnNextLevel().ToFormattedString('.', 2));
            }
        }

        if (ShowModifiers)
        {
            // Multiplies mods that share a type and a target into one "Type:Target:value" cell.
            // Untargeted mods use "All", and AutoCollect mods are left out.
            var mods = new Dictionary<string, double>();
            var allMods = SimulateModificatorSystem.GetAllMods();
            foreach (var pair in allMods)
            {
                if (pair.Key == ModificatorTypes.AutoCollect)
                {
                    continue;
                }

                foreach (var mod in pair.Value)
                {
                    var targetName = "All";
                    var value = mod.GetValue();
                    if (mod.TargetBuilding != null)
                    {
                        targetName = mod.TargetBuilding.Name;
                    }

                    var key = $"{pair.Key}:{targetName}";
                    if (mods.ContainsKey(key))
                    {
                        mods[key] = mods[key] * value;
                    }
                    else
                    {
                        mods.Add(key, value);
                    }
                }
            }

            foreach (var mod in mods)
            {
                csv.Add($"{mod.Key}:{mod.Value.ToFormattedString('.', 2)}");
            }
        }

        var buf = string.Join(CsvDelimiter, csv.ToArray()) + "\r\n";
        return buf;
    }

    /// <summary>
    /// An empty SavePath falls back to persistentDataPath. IO exceptions reach the callers, which
    /// log them.
    /// </summary>
    private string SaveToFile(string csv)
    {
        var folder = string.IsNullOrEmpty(SavePath) ? Application.persistentDataPath : SavePath;
        Directory.CreateDirectory(folder);
        var filePath = Path.Combine(folder, GetFileName() + ".csv");
        File.WriteAllText(filePath, csv, Encoding.UTF8);

        return filePath;
    }

    private string GetFileName()
    {
        // Uses a UTC timestamp in the "s" format, yyyy-MM-ddTHH:mm:ss, with colons turned into
        // dashes so it is a valid file name.
        return $"{LocationName}_{TargetPrestige}_{DateTime.UtcNow.ToString("s").Replace(':', '-')}";
    }

    /// <summary>
    /// Improvements skipped for low prestige, or rejected by ActivateImprovement, stay unmarked and
    /// are retried on later calls.
    /// </summary>
    private void ActivateImprovements(LocationInfo location, float currentPrestige)
    {
        for (var index = 0; index < location.Improvements.Improvements.Length; index++)
        {
            var improvement = location.Improvements.Improvements[index];
            if (_improvements[improvement.Index])
            {
                continue;
            }

            if (improvement.NeedPrestige > currentPrestige)
            {
                continue;
            }

            ActivateImprovement(improvement);

            _nextImprovementIndex = improvement.Index + 1;
        }
    }

    private void ActivateImprovement(ImprovementData data)
    {
        var modificator = new SimulateModificator();
        var type = data.ModType;
        SimulateBuilding userBuilding = null;
        if (!string.IsNullOrEmpty(data.TargetBuildingName) && data.TargetBuildingName != "None")
        {
            // The target name is split on '/', and the second part is matched against building
            // names. If nothing matches, the mod stays untargeted.
            var parts = data.TargetBuildingName.Split('/');
            userBuilding = _buildingsToUpgrade.Find(building => string.Equals(building.Name, parts[1]));
        }

        // Rejects improvements that would boost a building still at level 0. They are not marked,
        // so they can apply after the building is upgraded.
        var buildingLevelCheck = true;
        if (userBuilding != null)
        {
            if (userBuilding.BonusType == BonusType.Modifier)
            {
                if (userBuilding.Parameters.ModificatorType == data.ModType &&
                    userBuilding.Level == 0)
                {
                    buildingLevelCheck = false;
                }
            }
            else if (userBuilding.BonusType == BonusType.PassiveIncome)
            {
                if ((data.ModType == ModificatorTypes.IncomeTime || data.ModType == ModificatorTypes.PassiveCoins) &&
                    userBuilding.Level == 0)
                {
                    buildingLevelCheck = false;
                }
            }
        }

        if (!buildingLevelCheck)
        {
            return;
        }

        // AllCoins and TowerCoins improvements always apply to the whole location.
        if (type == ModificatorTypes.AllCoins)
        {
            userBuilding = null;
        }
        else if (type == ModificatorTypes.TowerCoins)
        {
            userBuilding = null;
        }
        else if (type == ModificatorTypes.IncomeTime && userBuilding != null)
        {
            foreach (var mod in userBuilding.Mods)
            {
                if (mod.Type == ModificatorTypes.IncomeTime)
                {
                    userBuilding = mod.TargetBuilding;
                    break;
                }
            }
        }

        _improvements[data.Index] = true;
        // There is no source building, so the mod always returns data.Value.
        modificator.Init(data.Value, null, data.ModType, null, userBuilding);
        SimulateModificatorSystem.AddMod(modificator);
    }

    /// <summary>
    /// Spends coins greedily. After each single upgrade the list is re-sorted and scanned from the
    /// start, because costs and modifiers have changed.
    /// </summary>
    private void UpgradeBuildings(LocationInfo location)
    {
        _upgradeTime = new Dictionary<string, long>();
        foreach (var building in _buildingsToUpgrade)
        {
            _upgradeTime.Add(building.Name, 0);
        }

        var upgradeCount = _buildingsToUpgrade.Count;
        // upgradeCount is reset on each pass and reduced for every maxed or unaffordable building.
        // Example: 3 buildings, 1 maxed and 2 too expensive gives 3-1-1-1 = 0, which ends the
        // loop.
        while (upgradeCount > 0)
        {
            upgradeCount = _buildingsToUpgrade.Count;
            SortBuildings();
            foreach (var userBuilding in _buildingsToUpgrade)
            {
                if (userBuilding.Level == userBuilding.MaxLevel)
                {
                    upgradeCount--;
                    continue;
                }

                var costOnNextLevel = userBuilding.GetCoinsCostOnNextLevel();
                var affordable = costOnNextLevel <= _score.Coins;
                if (affordable)
                {
                    // FreeUpgradeSec is subtracted from each upgrade's time, with a floor of 0.
                    // With 60 free seconds, a 45-second upgrade adds nothing.
                    var upgradeTime = userBuilding.GetUpgradeTimeOnNextLevel() - FreeUpgradeSec;
                    if (upgradeTime < 0)
                    {
                        upgradeTime = 0;
                    }

                    _upgradeTime[userBuilding.Name] += upgradeTime;
                    _score.RemoveCoins(costOnNextLevel);
                    userBuilding.Upgrade();
                    break;
                }

                upgradeCount--;
            }
        }
    }

    /// <summary>
    /// Builds both lists from the same objects, then registers each modifier building's own mods in
    /// the static registry.
    /// </summary>
    private void GetLocationBuildings(LocationInfo location)
    {
        _buildingsToUpgrade = new List<SimulateBuilding>();
        _titlesBuildings = new List<SimulateBuilding>();

        var locationBuildings = location.AvailableBuildings.Buildings.Array;
        for (var index = 0; index < locationBuildings.Length; index++)
        {
            var building = locationBuildings[index];

            // Parameters are matched by building name.
            var item = Array.Find(BuildingParams.Buildings,
                parameters => string.Equals(parameters.Building.Name, building.Name));

            var userBuilding = new SimulateBuilding(building.Name, item);
            _buildingsToUpgrade.Add(userBuilding);
            _titlesBuildings.Add(userBuilding);
        }

        foreach (var userBuilding in _buildingsToUpgrade)
        {
            if (userBuilding.BonusType == BonusType.Modifier)
            {
                var modificator = new SimulateModificator();

                SimulateBuilding targetBuilding = null;
                if (userBuilding.Parameters.TargetBuilding != null)
                {
                    targetBuilding = _buildingsToUpgrade.Find(building =>
                        string.Equals(building.Name, userBuilding.Parameters.TargetBuilding.Name));
                }

                // The value -1 is never returned, because the formula is read at the source
                // building's level, and a level-0 source yields 1.
                modificator.Init(-1, userBuilding.Parameters.Modifier, userBuilding.Parameters.ModificatorType,
                    userBuilding, targetBuilding);
                SimulateModificatorSystem.AddMod(modificator);
                userBuilding.Mods.Add(modificator);

                // IncomeTime modifiers also give auto-collect to their target, or to every
                // building when there is no target, once the source reaches level 1.
                if (userBuilding.Parameters.ModificatorType == ModificatorTypes.IncomeTime)
                {
                    modificator = new SimulateModificator();
                    modificator.Init(1, null, ModificatorTypes.AutoCollect, userBuilding, targetBuilding);
                    SimulateModificatorSystem.AddMod(modificator);
                    userBuilding.Mods.Add(modificator);
                }
            }
        }
    }

    /// <summary>
    /// Example: costs 500, 100 and 300 sort to 100, 300, 500 in Asc and to 500, 300, 100 in Desc.
    /// With UpgradeTowerFirst, the TowerCoins building is taken out before the sort and put back at
    /// the front.
    /// </summary>
    private void SortBuildings()
    {
        SimulateBuilding towerBuilding = null;
        if (UpgradeTowerFirst)
        {
            towerBuilding = _buildingsToUpgrade.Find(building =>
                building.BonusType == BonusType.Modifier &&
                building.Modificator.Type == ModificatorTypes.TowerCoins);

            _buildingsToUpgrade.Remove(towerBuilding);
        }

        _buildingsToUpgrade.Sort((b1, b2) =>
        {
            var cost1 = b1.GetCoinsCostOnNextLevel();
            var cost2 = b2.GetCoinsCostOnNextLevel();
            if (BuildingPricePriotity == Order.Asc)
            {
                return cost1 - cost2 >= 0 ? 1 : -1;
            }
            else
            {
                return cost1 - cost2 <= 0 ? 1 : -1;
            }
        });

        if (UpgradeTowerFirst && towerBuilding != null)
        {
            _buildingsToUpgrade.Insert(0, towerBuilding);
        }
    }
}
