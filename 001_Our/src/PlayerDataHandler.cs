/*
 * Holds the player's progression and economy. The tuning values come from game data. The live
 * state is level, experience, victory points, coins, resources and hard currency, which are read
 * from GameSaveController under fixed keys and written back on change. Initialize loads each part
 * in turn. Experience is never stored: it is recomputed as the sum of every IExperienceSource
 * found in GameData and the arsenal, plus a debug amount, and the level is then derived from it
 * against _LevelData. Soft currency capacity is the start maximum plus headquarters storage and
 * vault storage (once the vault is built), and it is recomputed when either building or the player
 * level changes. After loading, currency moves through SetCoins, SetResources, SetHardCurrency and
 * SetMaxSoftCurrency, which clamp, save and notify only when something actually changed.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
/// <summary>
/// With opt-in serialization only members marked [JsonProperty] reach JSON. The trade configs,
/// profile picture handler and default user name below are serialized by Unity only.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayerDataHandler : GameDataHandlerBase
{
    private const string TAG = "PlayerDataConfiguration: ";

    public override string GameDataTypeID
    {
        get { return "PlayerData"; }
    }

    /// <summary>
    /// These values are passed as the fallback to SaveData.GetInt, so they only matter when nothing
    /// is stored yet under the matching key.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    [Tooltip("Values at start of the game (clean save).")]
    public StartValues _StartValues = new StartValues();

    [Serializable]
    public class StartValues
    {
        [JsonProperty]
        [SerializeField]
        public int _HardCurrency;

        [SerializeField]
        [JsonProperty]
        public SoftCurrency _SoftCurrency;

        /// <summary>
        /// Base storage capacity. UpdateSoftCurrency adds headquarters storage and built-vault
        /// storage on top of it.
        /// </summary>
        [SerializeField]
        [JsonProperty]
        public SoftCurrency _SoftCurrencyMax;
    }

    [JsonProperty]
    [SerializeField]
    protected MissionRewards _MissionRewards;

    [Serializable]
    public class MissionRewards
    {
        [JsonProperty]
        [SerializeField]
        public AnimationCurve _VariableRewards = AnimationCurve.Linear(0f, 1f, 1f, 0f);

        [SerializeField]
        [JsonProperty]
        public float _EndlessXpPerHpKilledCoeficient = 1;

        [JsonProperty]
        [SerializeField]
        public float _EndlessScPerHpKilledCoeficient = 1;

        [JsonProperty]
        [SerializeField]
        public float _EndlessScorePerHpKilledCoeficient = 1;
    }

    #region Level sync and experience

    public delegate void OnLevelChangedDelegate(int newLevel, int oldLevel);


    /// <summary>
    /// Fired only from UpdateExperience when the derived level differs. The level computed during
    /// initialization does not trigger it.
    /// </summary>
    public OnLevelChangedDelegate _OnLevelChanged;

    /// <summary>
    /// Starts at _MinLevel so Level and GetCurrentLevelData are usable before Initialize, provided
    /// _LevelData has at least one entry.
    /// </summary>
    private int _Level = _MinLevel;

    [SerializeField]
    [JsonProperty]
    public List<LevelData> _LevelData = new List<LevelData>();

    [Serializable]
    [TableEditorRowLevelData]
    public struct LevelData {

        [JsonProperty]
        [TableEditor.IncrementedNumberColumn(TableEditor.IncrementedNumberColumnAttribute.ValueType.Relative)]
        [SerializeField]
        public int _RequiredExperiences;

        [TableEditor.IncrementedNumberColumn]
        [SerializeField]
        [JsonProperty]
        public int _DefenseGridColumns;

        [JsonProperty]
        [SerializeField]
        [TableEditor.ExpandColumn]
        public LevelUpReward _LevelUpReward;

    }


    [TooltipAttribute("Maximal number of simultaneous building upgrades. If the value is zero, it's unlimited.")]
    [JsonProperty]
    [Range(0, 20)]
    [SerializeField]
    public int _MaxSimultaneousBuildingUpgradesCount = 1;

    [Serializable]
    public struct LevelUpReward
    {
        [SerializeField]
        [JsonProperty]
        public int _HardCurrency;
    }

    /// <summary>
    /// Fetched on every access rather than cached, so the calls below always go to whatever
    /// GameSaveController.Get returns at that moment.
    /// </summary>
    private GameSaveController SaveData { get { return GameSaveController.Get(); } }

    public delegate void OnExperienceChangedDelegate(int newExperience, int oldExperience, int newLevel, int oldLevel);
    /// <summary>
    /// Fired on every change of the computed experience, before _OnLevelChanged. Both level
    /// arguments are equal when no level boundary was crossed.
    /// </summary>
    public OnExperienceChangedDelegate _OnExperienceChanged;

    /// <summary>
    /// Added on top of the source total in CalculateExperience. It is reset to zero in
    /// InitializeExperienceSources and never saved, so it lasts only until the next Initialize.
    /// </summary>
    private int _DebugExperience = 0;

    /// <summary>
    /// Holds the highest level whose level-up reward has been claimed. Rewards are handed out one
    /// level at a time from here.
    /// </summary>
    public const string _LastReceivedRewardsLevelSaveKey = "PlayerData/LastReceivedRewardsLevel";
    /// <summary>
    /// Written after each level computation but never read in this class, because the level is
    /// always rebuilt from experience.
    /// </summary>
    private const string _PlayerLevelSaveKey = "CommanderLevel";
    public const int _MinLevel = 1;

    /// <summary>
    /// Rebuilt from scratch by InitializeExperienceSources, so sources never accumulate across
    /// repeated Initialize calls.
    /// </summary>
    private List<IExperienceSource> _ExperienceSources = new List<IExperienceSource>();

    #endregion // Level sync and experience

    #region Victory Points
    public delegate void OnVictoryPointsChangedDelegate(int newVictoryPoints, int oldVictoryPoints);
    public OnVictoryPointsChangedDelegate _OnVictoryPointsChanged;


    private const string _VictoryPointsSaveKey = "PlayerData/VictoryPoints";
    #endregion Victory Points

    #region Currency
    /// <summary>
    /// Passing this as the max to ValidateCurrencyValueUpdate disables the cap, because only a
    /// positive max clamps. SetHardCurrency relies on it.
    /// </summary>
    public const int _UnlimitedCurrency = 0;

    public delegate void OnSoftCurrencyChangedDelegate(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue);
    public delegate void OnLimitlessCurrencyChangedDelegate(int newCurrencyValue, int oldCurrencyValue);
    public delegate void OnLimitedCurrencyChangedDelegate(int newCurrencyValue, int oldCurrencyValue, int newMaxCurrencyValue, int oldMaxCurrencyValue);

    public OnSoftCurrencyChangedDelegate _OnSoftCurrencyChanged;
    /// <summary>
    /// Fired only by SetMaxSoftCurrency, since that is the one place the capacity changes.
    /// </summary>
    public OnSoftCurrencyChangedDelegate _OnMaxSoftCurrencyChanged;

    public OnLimitlessCurrencyChangedDelegate _OnCoinsChanged;
    public const string _CoinsSaveKey = "PlayerData/SoftCurrency";
    /// <summary>
    /// Unlike the coin delegate, this one also carries the new and old resource capacity.
    /// </summary>
    public OnLimitedCurrencyChangedDelegate _OnResourcesChanged;
    public const string _ResourcesSaveKey = "PlayerData/Resources";

    private const string _HardCurrencySaveKey = "PlayerData/HardCurrency";
    public OnLimitlessCurrencyChangedDelegate _OnHardCurrencyChanged;

    /// <summary>
    /// FormerlySerializedAs keeps values that were serialized under the older field name, so
    /// renaming does not reset the configured data.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("_SoftCurrencyTradeConfig")]
    [TableEditor.RowDataContainer]
    protected SoftCurrencyTradeConfig _SoftCurrencyToHardCurrencyTradeConfig = new SoftCurrencyTradeConfig();

    [Serializable]
    protected class SoftCurrencyTradeConfig
    {
        /// <summary>
        /// Maps a currency type to its conversion row. Any type other than Coins and Resources
        /// yields null, which CalcSoftCurrencyToHardCurrency would then dereference.
        /// </summary>
        public CurrencyConversionData this[SoftCurrencyType softCurrencyType]
        {
            get
            {
                CurrencyConversionData conversionData = null;
                switch(softCurrencyType)
                {
                    case SoftCurrencyType.Coins:
                        conversionData = _Coins;
                        break;
                    case SoftCurrencyType.Resources:
                        conversionData = _Resources;
                        break;
                }
                return conversionData;
            }
        }

        [SerializeField]
        [FormerlySerializedAs("_Coins2")]
        [TableEditor.RowDataContainer]
        public CurrencyConversionData _Coins;

        [SerializeField]
        [FormerlySerializedAs("_Resources2")]
        [TableEditor.RowDataContainer]
        public CurrencyConversionData _Resources;
    }

    [SerializeField]
    [TableEditor.RowDataContainer]
    protected CurrencyConversionData _TimeToHardCurrencyTradeConfig;

    [SerializeField]
    [TableEditor.RowDataContainer]
    protected CurrencyConversionData _CreationTimeToHardCurrencyTradeConfig;

    [SerializeField]
    [JsonProperty]
    protected int _DefenseEditorSafeZoneCellsCount = 4;

    [SerializeField]
    [JsonProperty]
    protected float _CommandPointsReplenishRate = 0.25f;

    [SerializeField]
    [JsonProperty]
    protected int _OpponentDefensesEvaluationTimeSeconds = 30;

    [SerializeField]
    [JsonProperty]
    protected int _FindNextOpponentPriceCoins = 350;
    
    [JsonProperty]
    [SerializeField]
    protected int _DefenseBattleTimeSeconds = (int)TimeSpan.FromMinutes(3).TotalSeconds;

    public delegate bool PurchaseItemForHardCurrencyDelegate();
    #endregion

    #region Implementation
    //---------------------------------------------------------------------Initialization

    public override void Initialize()
    {
        // Soft currency is initialized first and experience last. InitializeExperienceAndLevel
        // ends with UpdateLevelBasedValues, which reruns the soft currency capacity calculation
        // subscribed and loaded here. base.Initialize runs only after all four parts are loaded.
        InitializeSoftCurrency();
        InitializeHardCurrency();
        Initialize_VictoryPoints();
        InitializeExperienceAndLevel();

        base.Initialize();
    }

    /// <summary>
    /// Everything that must be recomputed when the player level changes. Here that is only the soft
    /// currency capacity, which depends on building properties.
    /// </summary>
    private void UpdateLevelBasedValues()
    {
        UpdateSoftCurrency();
    }

    public int MaxLevel { get { return _LevelData.Count; } }
    public int Level { get { return _Level; } }
    /// <summary>
    /// Not persisted: it is the cached result of CalculateExperience and is refreshed whenever a
    /// source reports a change.
    /// </summary>
    public int Experience { get; private set; }

    public int FindNextOpponentPriceCoins { get { return _FindNextOpponentPriceCoins; } }
    public int OpponentDefensesEvaluationTimeSeconds { get { return _OpponentDefensesEvaluationTimeSeconds; } }
    public int DefenseBattleTimeSeconds { get { return _DefenseBattleTimeSeconds; } }
    public float CommandPointsReplenishRate { get { return _CommandPointsReplenishRate; } }
    public int DefenseEditorSafeZoneCellsCount { get { return _DefenseEditorSafeZoneCellsCount; } }

    /// <summary>
    /// Calls OnExperienceSourceChanged with null, because that handler ignores its argument. This
    /// triggers the same recompute and events as a real source change.
    /// </summary>
    public void AddDebugExperience(int exp)
    {
        _DebugExperience += exp;
        OnExperienceSourceChanged(null);
    }

    public int LastReceivedRewardsLevel { get; private set; }

    public MissionRewards GetMissionRewards { get { return _MissionRewards; } }

    public bool IsFirstLevel(int level)
    {
        return level == _MinLevel;
    }

    public bool IsLastLevel(int level)
    {
        return level == MaxLevel;
    }

    public LevelData GetCurrentLevelData()
    {
        // Level 1 maps to index 0. This throws if _LevelData is empty or _Level lies outside
        // 1..Count.
        return _LevelData[_Level - 1];
    }

    public LevelData GetLevelData(int level)
    {
        return _LevelData[level - 1];
    }

    /// <summary>
    /// Walks upward from startLevel while the next level's required experience has been reached,
    /// and returns the last level reached.
    /// </summary>
    public int FindLevelForExperience(int experience, int startLevel)
    {
        // Keeps the search inside 1..MaxLevel so GetLevelData is never asked for a level below 1
        // or above the table.
        startLevel = Mathf.Clamp(startLevel, _MinLevel, MaxLevel);

        int newLevel = startLevel;
        // With requirements [0, 100, 250] and experience 180, the search starts at 1, moves to 2
        // because 100 <= 180, and stops because 250 > 180, so it returns 2.
        while (!IsLastLevel(newLevel) && GetLevelData(newLevel + 1)._RequiredExperiences <= experience)
        {
            newLevel++;
        }

        return newLevel;
    }

    public int FindLevelForExperience(int experience)
    {
        // Starting from the minimum gives the absolute level for a total. Initialization uses it
        // because no earlier level is known then.
        return FindLevelForExperience(experience, _MinLevel);
    }

    /// <summary>
    /// Returns the experience thresholds bracketing a level. With requirements [0, 100, 250], level
    /// 1 gives 0..100 and level 2 gives 100..250.
    /// </summary>
    public void GetLevelExperienceRange(int level, out int minExperience, out int maxExperience)
    {
        // The last level has no next entry, so the range shifts down one step: level 3 also gives
        // 100..250. This branch needs at least two entries, because for level 1 it would read
        // index -1.
        if (IsLastLevel(level))
        {
            minExperience = GetLevelData(level - 1)._RequiredExperiences;
            maxExperience = GetLevelData(level)._RequiredExperiences;
        }
        else
        {
            minExperience = GetLevelData(level)._RequiredExperiences;
            maxExperience = GetLevelData(level + 1)._RequiredExperiences;
        }
    }

    public void GetCurrentLevelExperienceRange(out int minExperience, out int maxExperience)
    {
        GetLevelExperienceRange(Level, out minExperience, out maxExperience);
    }


    /// <summary>
    /// With LastReceivedRewardsLevel defaulting to _MinLevel, level 1 never has a reward. The first
    /// claimable reward is level 2's.
    /// </summary>
    public bool IsPendingRewardForLevel()
    {
        return LastReceivedRewardsLevel < Level;
    }

    public LevelUpReward GetPendingRewardForLevel()
    {
        // Returns the reward of the next unclaimed level, not the current one. At Level 4 with
        // rewards claimed up to 1, this is level 2's reward.
        return GetLevelData(LastReceivedRewardsLevel + 1)._LevelUpReward;
    }

    /// <summary>
    /// Returns the first building data handler, in GameData order, whose first level requires the
    /// next unclaimed commander level. Returns null when no reward is pending or no building
    /// matches.
    /// </summary>
    public BuildingDataHandlerBase FindPendingUnlockedBuildingRewardForLevel()
    {
        BuildingDataHandlerBase unlockedBuildingDataHandler = null;

        if (IsPendingRewardForLevel())
        {
            GameData gameData = GameData.Get();
            for (int dataHandlerIdx = 0; unlockedBuildingDataHandler == null && dataHandlerIdx < gameData.GetBuildingDataHandlersCount(); ++dataHandlerIdx)
            {
                BuildingDataHandlerBase buildingDataHandler = gameData.GetBuildingDataHandler(dataHandlerIdx);
                // Compares against the level whose reward is about to be given, so the building
                // shows up together with that reward.
                bool isUnlockedByLevelUpReward = buildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel == LastReceivedRewardsLevel + 1;
                if (isUnlockedByLevelUpReward)
                {
                    unlockedBuildingDataHandler = buildingDataHandler;
                    break;
                }
            }
        }

        return unlockedBuildingDataHandler;
    }

    /// <summary>
    /// Claims exactly one level per call. At Level 4 with last claim 1, three calls give the
    /// rewards of levels 2, 3 and 4, and further calls do nothing.
    /// </summary>
    public void GivePendingRewardForLevel()
    {
        if (IsPendingRewardForLevel())
        {
           
            // Uses the default arguments, so the hard currency sound plays for a nonzero amount
            // and an acquisition analytics event is sent.
            AddHardCurrency(GetPendingRewardForLevel()._HardCurrency);
            LastReceivedRewardsLevel += 1;
            // Saved right away so a claimed reward stays claimed even if nothing else is saved
            // afterwards.
            SaveData.SetInt(_LastReceivedRewardsLevelSaveKey, LastReceivedRewardsLevel);
        }
    }

    private void InitializeExperienceAndLevel()
    {
        InitializeExperienceSources();
        // Defaulting to _MinLevel means a fresh save treats level 1 as already rewarded.
        LastReceivedRewardsLevel = SaveData.GetInt(_LastReceivedRewardsLevelSaveKey, _MinLevel);
        Experience = CalculateExperience();
        _Level = FindLevelForExperience(Experience);
        // Saves the freshly derived level under the commander level key.
        GameSaveController.Get().SetInt(_PlayerLevelSaveKey, _Level);
        UpdateLevelBasedValues();
    }

    /// <summary>
    /// Collects every handler that reports experience and subscribes to its change event.
    /// </summary>
    private void InitializeExperienceSources()
    {
        // experience sources
        _ExperienceSources.Clear();

        _DebugExperience = 0;

        GameData gameData = GameData.Get();
        foreach (var keyValue in gameData.AllDataHandlers)
        {
            IExperienceSource experienceSourceDataHandler = keyValue.Value as IExperienceSource;
            if (experienceSourceDataHandler != null)
            {
                _ExperienceSources.Add(experienceSourceDataHandler);

                // Removing before adding keeps exactly one subscription per source when Initialize
                // runs more than once. Removing a handler that was never added is a no-op for C#
                // delegates.
                experienceSourceDataHandler.OnExperienceSourceChanged -= OnExperienceSourceChanged;
                experienceSourceDataHandler.OnExperienceSourceChanged += OnExperienceSourceChanged;
            }
        }


        // the arsenal commanders
        ArsenalBuildingDataHandler arsenalBuildingDataHandler = gameData.ArsenalBuildingDataHandler;

        // Commander abilities from the arsenal building are gathered by index and count as
        // experience sources too.
        for(int commanderAbilityIdx = 0; commanderAbilityIdx < arsenalBuildingDataHandler.GetCommanderAbilityHandlerCount(); ++commanderAbilityIdx)
        {
            IExperienceSource commanderExperienceSource = arsenalBuildingDataHandler.GetCommanderAbilityHandler(commanderAbilityIdx);
            _ExperienceSources.Add(commanderExperienceSource);

            commanderExperienceSource.OnExperienceSourceChanged -= OnExperienceSourceChanged;
            commanderExperienceSource.OnExperienceSourceChanged += OnExperienceSourceChanged;
        }

        

    }

    private int CalculateExperience()
    {
        int newExperience = _DebugExperience;
        // Starts from the debug amount and adds each source's current experience, so the total is
        // rebuilt in full on every call.
        _ExperienceSources.ForEach(e => newExperience += e.CalcCurrentExperience());

        return newExperience;
    }

    /// <summary>
    /// The source argument is ignored. Any change triggers a full recompute over all sources.
    /// </summary>
    private void OnExperienceSourceChanged(IExperienceSource experienceSource)
    {
        UpdateExperience();
    }

    /// <summary>
    /// Recomputes experience and the level, saves the level and notifies listeners. Nothing happens
    /// when the total is unchanged.
    /// </summary>
    private void UpdateExperience()
    {
        int newExperience = CalculateExperience();
        if (newExperience != Experience)
        {
            var oldExperience = Experience;
            int oldLevel = Level;
            // The search starts at the old level and only moves up, so a drop in experience leaves
            // the level where it was.
            int newLevel = FindLevelForExperience(newExperience, oldLevel);

            Experience = newExperience;
            _Level = newLevel;
            // The level is saved before any listener runs, so listeners that read the save see the
            // new level.
            SaveData.SetInt(_PlayerLevelSaveKey, _Level);

            if (_OnExperienceChanged != null)
            {
                _OnExperienceChanged(newExperience, oldExperience, newLevel, oldLevel);
            }

            if (newLevel != oldLevel)
            {
                // fire and update only on level change
                if (_OnLevelChanged != null)
                {
                    _OnLevelChanged(newLevel, oldLevel);
                }

                // Capacity recalculation runs only when the level actually changed, after
                // _OnLevelChanged listeners.
                UpdateLevelBasedValues();
            }
        }
    }

    //---------------------------------------------------------------------Victory Points

    #region Victory Points
    public int VictoryPoints { get; private set; }

    /// <summary>
    /// Adds delta and clamps the stored total to 0..9999. The change check and the listener use the
    /// unclamped sum: from 9990 with delta 20, the stored value is 9999 and the listener receives
    /// 10010 and 9990.
    /// </summary>
    public void UpdateVictoryPoints(int delta)
    {
        var old = VictoryPoints;
        int sum = VictoryPoints + delta;
        if (old != sum)
        {
            VictoryPoints = Mathf.Clamp(sum, 0, 9999);
            SaveData.SetInt(_VictoryPointsSaveKey, VictoryPoints);
            if (_OnVictoryPointsChanged != null)
            {
                _OnVictoryPointsChanged.Invoke(sum, old);
            }
        }
    }

    private void Initialize_VictoryPoints()
    {
        // Defaults to 0 for a save that has no victory points yet.
        VictoryPoints = SaveData.GetInt(_VictoryPointsSaveKey, 0);
    }

    #endregion Victory Points

    #region Currency


    /// <summary>
    /// Both the soft and the hard part must be affordable at the same time.
    /// </summary>
    public bool CanSpendCurrency(CurrencyValues currency)
    {
        return CanSpendSoftCurrency(currency._SoftCurrency) && CanSpendHardCurrency(currency._HardCurrency);
    }

    /// <summary>
    /// Reports per currency how much more is needed. With a cost of 500 coins and 320 held, the
    /// missing coins are 180, and an affordable part is 0.
    /// </summary>
    public CurrencyValues CalcMissingCurrency(CurrencyValues currencyCost)
    {
        return new CurrencyValues
        {
            _SoftCurrency = CalcMissingSoftCurrency(currencyCost._SoftCurrency),
            _HardCurrency = CalcMissingHardCurrency(currencyCost._HardCurrency)
        };
    }

    /// <summary>
    /// Turns negative amounts into 0, so adding or spending a negative amount behaves like adding
    /// or spending nothing.
    /// </summary>
    private static int ValidateCurrencyValue(int value)
    {
        return Mathf.Max(0, value);
    }
    /// <summary>
    /// Clamps newValue to at least 0 and, for a positive max, to at most max, then reports whether
    /// it differs from currentValue. With current 900, new 1200 and max 1000, the value becomes
    /// 1000 and the result is true. With current already at 1000, it returns false and callers fire
    /// nothing.
    /// </summary>
    private static bool ValidateCurrencyValueUpdate(int currentValue, ref int newValue, int maxValue)
    {
        newValue = ValidateCurrencyValue(newValue);

        // capacity exists -> cap the currency
        if (maxValue > 0)
        {
            newValue = Mathf.Min(newValue, maxValue);
        }
        
        return newValue != currentValue;
    }

    /// <summary>
    /// Clamps the new max to at least 0 and pulls the current value into 0..newMax. Here a max of 0
    /// forces the value to 0, unlike ValidateCurrencyValueUpdate, where 0 means no cap.
    /// </summary>
    private static bool ValidateSoftCurrencyMaxValueUpdate(int currentValue, out int newValue, int currentMaxValue, ref int newMaxValue)
    {
        newMaxValue = Mathf.Max(0, newMaxValue);

        newValue = Mathf.Clamp(currentValue, 0, newMaxValue);

        return (currentValue != newValue) || (currentMaxValue != newMaxValue);
    }

    /// <summary>
    /// Applies the single-currency check to each currency type, casting indices 0..Count-1 to
    /// SoftCurrencyType. It is true if any type changed its value or its max. newSCValues starts
    /// from default and every slot is then written.
    /// </summary>
    private static bool ValidateSoftCurrencyMaxValueUpdate(SoftCurrency currentSCValues, out SoftCurrency newSCValues, SoftCurrency currentMaxSCValues, ref SoftCurrency newMaxSCValues)
    {
        bool changed = false;
        newSCValues = default(SoftCurrency);
        for(int currencyIdx = 0; currencyIdx < SoftCurrency.Count; ++currencyIdx)
        {
            SoftCurrencyType type = (SoftCurrencyType)currencyIdx;
            int thisCurrencyNewValue;
            int thisCurrencyNewMax = newMaxSCValues[type];
            if(ValidateSoftCurrencyMaxValueUpdate(currentSCValues[type], out thisCurrencyNewValue, currentMaxSCValues[type], ref thisCurrencyNewMax))
            {
                changed = true;
            }

            newSCValues[type] = thisCurrencyNewValue;
            newMaxSCValues[type] = thisCurrencyNewMax;
        }

        return changed;
    }

    public SoftCurrency CurrentSoftCurrency { get; private set; }
    public SoftCurrency MaxSoftCurrency { get; private set; }
    /// <summary>
    /// The amount covered by the vault's protection rates. It is recomputed after every change to
    /// the current soft currency.
    /// </summary>
    public SoftCurrency ProtectedSoftCurrency { get; private set; }

    public int Coins { get { return CurrentSoftCurrency._Coins; } }
    public int MaxCoins { get { return MaxSoftCurrency._Coins; } }
    public int Resources { get { return CurrentSoftCurrency._Resources; } }
    public int MaxResources { get { return MaxSoftCurrency._Resources; } }

    /// <summary>
    /// Returns what was actually added per currency after the caps, which can be less than
    /// requested.
    /// </summary>
    public SoftCurrency AddSoftCurrency(SoftCurrency softCurrency)
    {
        SoftCurrency addedSC = SoftCurrency._Zero;
        addedSC._Coins = AddCoins(softCurrency._Coins);
        addedSC._Resources = AddResources(softCurrency._Resources);
        return addedSC;
    }

    /// <summary>
    /// Returns the applied delta. With 900 coins, a cap of 1000 and 300 to add, SetCoins stores
    /// 1000 and returns 100.
    /// </summary>
    public int AddCoins(int coinsCount)
    {
        return SetCoins(Coins + ValidateCurrencyValue(coinsCount));
    }

    /// <summary>
    /// A negative count is checked as 0, so it always passes.
    /// </summary>
    public bool CanSpendCoins(int coinsCount)
    {
        return ValidateCurrencyValue(coinsCount) <= Coins;
    }

    /// <summary>
    /// Returns whether the spend happened, not how much was spent.
    /// </summary>
    public bool SpendCoins(int coinsCount)
    {
        bool success = CanSpendCoins(coinsCount);
        if (success)
        {
            SetCoins(Coins - ValidateCurrencyValue(coinsCount));
        }
        return success;
    }

    public int AddResources(int resources)
    {
        return SetResources(Resources + ValidateCurrencyValue(resources));
    }

    public bool CanSpendResources(int resources)
    {
        return ValidateCurrencyValue(resources) <= Resources;
    }

    public bool SpendResources(int resources)
    {
        bool success = CanSpendResources(resources);
        if (success)
        {
            SetResources(Resources - ValidateCurrencyValue(resources));
        }
        return success;
    }

    public bool CanSpendSoftCurrency(SoftCurrency softCurrency)
    {
        bool canSpend = CanSpendCoins(softCurrency._Coins)
            && CanSpendResources(softCurrency._Resources);
        return canSpend;
    }

    /// <summary>
    /// Returns the smaller of the request and the room left below the cap. With a cap of 1000, 900
    /// coins and 300 requested, the result is 100.
    /// </summary>
    public int ClampCoinsToAdd(int coinsToAdd)
    {
        int diffToMax;

        {
            SoftCurrency maxSC = MaxSoftCurrency;
            diffToMax = maxSC._Coins - CurrentSoftCurrency._Coins;
        }
        
        return Mathf.Min(diffToMax, coinsToAdd);
    }

    /// <summary>
    /// Same calculation as ClampCoinsToAdd, applied to resources.
    /// </summary>
    public int ClampScrapsToAdd(int scrapsToAdd)
    {
        int diffToMax;

        {
            SoftCurrency maxSC = MaxSoftCurrency;
            diffToMax = maxSC._Resources - CurrentSoftCurrency._Resources;
        }
        return Mathf.Min(diffToMax, scrapsToAdd);
    }

    /// <summary>
    /// A negative cost counts as 0, and a fully covered currency reports 0 missing.
    /// </summary>
    public SoftCurrency CalcMissingSoftCurrency(SoftCurrency softCurrencyCost)
    {
        return new SoftCurrency
        {
            _Coins = Mathf.Max(0, ValidateCurrencyValue(softCurrencyCost._Coins) - Coins)
            ,
            _Resources = Mathf.Max(0, ValidateCurrencyValue(softCurrencyCost._Resources) - Resources)
        };
    }

    /// <summary>
    /// Both parts are checked first, so neither coins nor resources are deducted when either one
    /// falls short.
    /// </summary>
    public bool SpendSoftCurrency(SoftCurrency softCurrency)
    {
        bool success = CanSpendSoftCurrency(softCurrency);
        if (success)
        {
            SpendCoins(softCurrency._Coins);
            SpendResources(softCurrency._Resources);
        }
        return success;
    }

    private void InitializeSoftCurrency()
    {
        // Capacity depends on vault and headquarters levels, so any level change of either
        // building reruns UpdateSoftCurrency.
        GameData.Get().VaultBuildingDataHandler._OnBuildingLevelChanged += OnVaultLevelChanged;
        GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnHeadquartersLevelChanged;

        {
            SoftCurrency sc = new SoftCurrency();
            sc._Coins = SaveData.GetInt(_CoinsSaveKey, _StartValues._SoftCurrency._Coins);
            sc._Resources = SaveData.GetInt(_ResourcesSaveKey, _StartValues._SoftCurrency._Resources);
            // Assigned directly, so no events fire and no cap applies yet. The UpdateSoftCurrency
            // call below clamps the loaded values to the computed capacity through
            // SetMaxSoftCurrency.
            CurrentSoftCurrency = sc;
        }

        UpdateSoftCurrency();
    }

    /// <summary>
    /// Capacity is the start max plus headquarters storage plus vault storage when built. With
    /// 1000, 500 and 2000 coins respectively, the coin cap is 3500.
    /// </summary>
    private void UpdateSoftCurrency()
    {
        SoftCurrency maxSC = SoftCurrency._Zero;
        maxSC += _StartValues._SoftCurrencyMax;

        VaultBuildingDataHandler vaultDataHandler = GameData.Get().VaultBuildingDataHandler;
        HeadquartersBuildingDataHandler hqDataHandler = GameData.Get().HeadquartersBuildingDataHandler;

        if(vaultDataHandler.IsBuildingBuilt)
        {
            maxSC += vaultDataHandler.CurrentPlayerProperties._SoftCurrencyStorage;
        }

        maxSC += hqDataHandler.CurrentPlayerProperties._SoftCurrencyStorage;

        // Protection is refreshed before the new cap is applied. SetMaxSoftCurrency refreshes it
        // again whenever the cap or the clamped amounts change.
        UpdateProtectedSoftCurrency();

        SetMaxSoftCurrency(maxSC);
    }

    private void UpdateProtectedSoftCurrency()
    {
        SoftCurrencyFloat protectionPerCurrency = SoftCurrencyFloat._Zero;
        VaultBuildingDataHandler vaultDataHandler = GameData.Get().VaultBuildingDataHandler;

        if(vaultDataHandler.IsBuildingBuilt)
        {
            // Without a built vault the protection rates stay at SoftCurrencyFloat._Zero.
            protectionPerCurrency = vaultDataHandler.CurrentPlayerProperties._SoftCurrencyProtection;
        }

        // Multiplies the current amounts by the protection rates in float form and converts the
        // result back to SoftCurrency.
        ProtectedSoftCurrency = (SoftCurrency)((SoftCurrencyFloat)CurrentSoftCurrency * protectionPerCurrency);
    }

    private void SetSoftCurrency(SoftCurrency softCurrency)
    {
        SetCoins(softCurrency._Coins);
        SetResources(softCurrency._Resources);
    }

    /// <summary>
    /// Returns how many coins were actually applied, or 0 when clamping leaves the value unchanged.
    /// </summary>
    private int SetCoins(int newCoins)
    {
        int delta = 0;

        if (ValidateCurrencyValueUpdate(Coins, ref newCoins, MaxCoins))
        {
            int oldCoins = Coins;

            SoftCurrency oldSC = CurrentSoftCurrency;

            {
                SoftCurrency currentSC = CurrentSoftCurrency;
                currentSC._Coins = newCoins;
                CurrentSoftCurrency = currentSC;
            }

            // Saved before the listeners run, then the protected amount is updated, because it
            // depends on the current coins.
            SaveData.SetInt(_CoinsSaveKey, Coins);
            UpdateProtectedSoftCurrency();
            if (_OnCoinsChanged != null)
            {
                // The coin-specific listener runs before the general soft currency listener.
                _OnCoinsChanged(newCoins, oldCoins);
            }

            if(_OnSoftCurrencyChanged != null)
            {
                _OnSoftCurrencyChanged(CurrentSoftCurrency, oldSC);
            }

            delta = newCoins - oldCoins;
        }

        return delta;
    }

    private int SetResources(int newResources)
    {
        int delta = 0;

        if (ValidateCurrencyValueUpdate(Resources, ref newResources, MaxResources))
        {
            int oldRes = Resources;

            SoftCurrency oldSC = CurrentSoftCurrency;

            {
                SoftCurrency currentSC = CurrentSoftCurrency;
                currentSC._Resources = newResources;
                CurrentSoftCurrency = currentSC;
            }

            SaveData.SetInt(_ResourcesSaveKey, Resources);
            UpdateProtectedSoftCurrency();
            if (_OnResourcesChanged != null)
            {
                // The capacity does not change here, so the current max is passed as both the new
                // and the old max.
                _OnResourcesChanged(newResources, oldRes, MaxResources, MaxResources);
            }

            if (_OnSoftCurrencyChanged != null)
            {
                _OnSoftCurrencyChanged(CurrentSoftCurrency, oldSC);
            }

            delta = newResources - oldRes;
        }

        return delta;
    }

    /// <summary>
    /// Applies a new capacity, pulls the current amounts into it, saves both currencies and fires
    /// the delegates for whatever changed.
    /// </summary>
    private void SetMaxSoftCurrency(SoftCurrency newMaxSoftCurrency)
    {
        SoftCurrency newCurrent;
        if(ValidateSoftCurrencyMaxValueUpdate(CurrentSoftCurrency, out newCurrent, MaxSoftCurrency, ref newMaxSoftCurrency))
        {
            SoftCurrency oldSC = CurrentSoftCurrency;
            SoftCurrency oldMaxSC = MaxSoftCurrency;

            CurrentSoftCurrency = newCurrent;
            MaxSoftCurrency = newMaxSoftCurrency;

            SaveData.SetInt(_CoinsSaveKey, Coins);
            SaveData.SetInt(_ResourcesSaveKey, Resources);
            UpdateProtectedSoftCurrency();

            // The coin delegate has no max parameters, so when only the coin cap changes it fires
            // with equal new and old values.
            if (newCurrent._Coins != oldSC._Coins || newMaxSoftCurrency._Coins != oldMaxSC._Coins)
            {
                if (_OnCoinsChanged != null)
                {
                   _OnCoinsChanged(newCurrent._Coins, oldSC._Coins);
                }
            }

            if (newCurrent._Resources != oldSC._Resources || newMaxSoftCurrency._Resources != oldMaxSC._Resources)
            {
                if (_OnResourcesChanged != null)
                {
                    _OnResourcesChanged(newCurrent._Resources, oldSC._Resources, newMaxSoftCurrency._Resources, oldMaxSC._Resources);
                }
            }

            if(!newCurrent.IsEqual(oldSC))
            {
                if(_OnSoftCurrencyChanged != null)
                {
                    _OnSoftCurrencyChanged(newCurrent, oldSC);
                }
            }

            // Capacity listeners hear only about a changed max, after all value listeners have
            // run.
            if (!newMaxSoftCurrency.IsEqual(oldMaxSC))
            {
                if (_OnMaxSoftCurrencyChanged != null)
                {
                    _OnMaxSoftCurrencyChanged(newMaxSoftCurrency, oldMaxSC);
                }
            }
        }
    }

    private void OnVaultLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
    {
        UpdateSoftCurrency();
    }

    private void OnHeadquartersLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
    {
        UpdateSoftCurrency();
    }

    public int HardCurrency { get; private set; }

    /// <summary>
    /// The sound plays for any nonzero argument, even a negative one, which adds nothing. Analytics
    /// receives the argument as passed.
    /// </summary>
    public void AddHardCurrency(int hardCurrency, bool sendAnalyticsEvent = true)
    {
        if (hardCurrency != 0)
        {
            TCSoundManager.Get().GuiAudioSource.PlayClip("hardcurrency_acquired");
        }
        // Hard currency is uncapped, so SetHardCurrency only clamps it to at least 0.
        SetHardCurrency(HardCurrency + ValidateCurrencyValue(hardCurrency));
        if (sendAnalyticsEvent)
        {
            AnalyticsEventSender.Get().SendHardCurrencyAcquired(hardCurrency);
        }
    }

    public bool CanSpendHardCurrency(int hardCurrency)
    {
        return ValidateCurrencyValue(hardCurrency) <= HardCurrency;
    }

    public int CalcMissingHardCurrency(int hardCurrencyCost)
    {
        return Mathf.Max(0, ValidateCurrencyValue(hardCurrencyCost) - HardCurrency);
    }

    public bool SpendHardCurrency(int hardCurrencyCost, bool sendAnalyticsEvent = true)
    {
        bool success = CanSpendHardCurrency(hardCurrencyCost);
        if(success)
        {
            SetHardCurrency(HardCurrency - ValidateCurrencyValue(hardCurrencyCost));
            // Unlike AddHardCurrency, this checks that an analytics sender exists before sending.
            if (sendAnalyticsEvent && AnalyticsEventSender.Get() != null)
            {
                AnalyticsEventSender.Get().SendHardCurrencySpent(hardCurrencyCost);
            }
        }
        return success;
    }

    public void GoToHardCurrencyShop()
    {
        UI.ShopScreen.Get().OpenScreen();
    }

    private void InitializeHardCurrency()
    {
        // Falls back to the configured start amount when the save holds no hard currency.
        HardCurrency = SaveData.GetInt(_HardCurrencySaveKey, _StartValues._HardCurrency);
    }

    /// <summary>
    /// Saves and notifies only when the clamped value differs. _UnlimitedCurrency disables the cap.
    /// </summary>
    private void SetHardCurrency(int newHardCurrency)
    {
        if (ValidateCurrencyValueUpdate(HardCurrency, ref newHardCurrency, _UnlimitedCurrency))
        {
            int oldHC = HardCurrency;
            HardCurrency = newHardCurrency;
            SaveData.SetInt(_HardCurrencySaveKey, HardCurrency);
            if (_OnHardCurrencyChanged != null)
            {
                _OnHardCurrencyChanged(newHardCurrency, oldHC);
            }
        }
    }

    #endregion

    #region User name & profile picture
    private const string _UserNameSaveKey = "PlayerData/UserName";
    private const string _PremiumProfilePictureUnlockedSaveKey = "PlayerData/PremiumProfilePictureUnlocked";

    [SerializeField]
    protected CommanderProfilePicture _CommanderProfilePictureHandler = new CommanderProfilePicture();

    [SerializeField]
    protected LocalisedString _DefaultUserName = new LocalisedString("DEFAULT_USER_NAME");

    [SerializeField]
    [JsonProperty]
    protected int _UserNameChangeCostHC = 50;

    public CommanderProfilePicture CommanderProfilePictureHandler { get { return _CommanderProfilePictureHandler; } }

    /// <summary>
    /// Stored as an int flag where any nonzero value means unlocked. This class only reads it.
    /// </summary>
    public bool IsPremiumProfilePictureUnlocked { get { return SaveData.GetInt(_PremiumProfilePictureUnlockedSaveKey, 0) != 0; } }

    public string GetUserName()
    {
        // The localised default name is returned when no name has been saved.
        return SaveData.GetString(_UserNameSaveKey, _DefaultUserName);
    }

    public void SetUserName(string userName)
    {
        // The name is stored as given. This method does not spend _UserNameChangeCostHC.
        SaveData.SetString(_UserNameSaveKey, userName);
    }

    public int GetUserNameChangeCost()
    {
        return _UserNameChangeCostHC;
    }
    #endregion

    /// <summary>
    /// Converts each currency to a float hard currency amount and rounds only the total.
    /// Conversions of 1.4 and 1.3 give 2.7, which becomes 3, whereas rounding each part first would
    /// give 2.
    /// </summary>
    public int CalcSoftCurrencyToHardCurrency(SoftCurrency softCurrency)
    {
        float hardCurrency = 0;

        for (int softCurrencyIdx = 0; softCurrencyIdx < SoftCurrency.Count; ++softCurrencyIdx)
        {
            SoftCurrencyType softCurrencyType = (SoftCurrencyType)softCurrencyIdx;
            hardCurrency += _SoftCurrencyToHardCurrencyTradeConfig[softCurrencyType].ConvertCurrency(softCurrency[softCurrencyType]);
        }

        // Mathf.RoundToInt sends exact halves to the nearest even integer, so 2.5 becomes 2 and
        // 3.5 becomes 4.
        return Mathf.RoundToInt(hardCurrency);
    }

    public int CalcTimeToHardCurrency(float timeSecs)
    {
        // Converts a duration in seconds with the time trade row, then rounds the same way.
        return Mathf.RoundToInt(_TimeToHardCurrencyTradeConfig.ConvertCurrency(timeSecs));
    }

    public int CalcCreationTimeToHardCurrency(float timeSecs)
    {
        return Mathf.RoundToInt(_CreationTimeToHardCurrencyTradeConfig.ConvertCurrency(timeSecs));
    }
    #endregion // Implementation
}
} // namespace Our
