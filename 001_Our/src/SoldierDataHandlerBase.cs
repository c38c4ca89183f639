using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Our.UI;

namespace Our
{
    /// <summary>
    /// <para> This class contains all necessary data and methods for soldiers.
    /// Data within are specific for each map, they shouldn't be saved anywhere, because they are recreated on each run. </para>
    /// <para> This base class is used by generic soldiers, basic, specialized and commandos, since they all have similar data in general. </para>
    /// </summary>
    /// <remarks> This data includes "soldier" data like upgradable properties like health, damage, cost, but also
    /// "game" data, like if the soldier is created (built in blackmarket) or at which level the soldier is. </remarks>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SoldierDataHandlerBase :
        GameDataHandlerBase,
        IGameDataWithSkillTree,
        IPlayerSpawnableUnit,
        IUnitCreationDataHandler
    {
        /// <summary>
        /// Debug log identifier.
        /// </summary>
        private const string TAG = "SoldierDataHandlerBase: ";

        #region constants
        /// <summary>
        /// Minimal level of soldier.
        /// </summary>
        public const int _MinSoldierLevel = 1;

        /// <summary>
        /// Base key for saving amount of injured soldier with given TID. Used only in the overload for getting/setting value of an integer 
        /// - need to pass different data type for TID.
        /// </summary>
        private const string _InjuredSoldiersBaseSaveKey = "{0}/InjuredSoldiers";

        private const string _SkillSaveKeyPrefixBase = "{0}/Skills";

        #endregion

        #region serialized members
        /// <summary>
        /// <para> Base properties of the soldier. Those properties are present no matter what (for all soldiers of THIS type) </para>
        /// <para> All properties should have clear info about their use, to make sure we don't have any unused properties. </para>
        /// </summary>
        [SerializeField, FormerlySerializedAs("_SoldierBaseStatistics"), JsonProperty] protected SoldierBasePropertiesData _SoldierBaseProperties = new SoldierBasePropertiesData();

        /// <summary>
        /// <para> Data for AI. </para>
        /// </summary>
        [SerializeField, JsonProperty] public AIData _AIData = new AIData();

        /// <summary>
        /// The cost to elite the soldier.
        /// </summary>
        [SerializeField, JsonProperty] private BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _EliteStatusPurchaseCostConfig = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration();

        [JsonProperty, SerializeField] protected List<SoldierSkillDataHandlerBase> _BaseSoldierSkills = new List<SoldierSkillDataHandlerBase>();
        #endregion

        #region unserialized members
        #region Source data
        [SerializeField, FormerlySerializedAs("_SoldierSprite")]
        private Sprite _SoldierProfileSprite;

        [SerializeField]
        private Sprite _SoldierStandardSprite;

        [SerializeField]
        private SpriteReference _StandardIcon = new SpriteReference();

        [SerializeField]
        private SpriteReference _FullBodyImage = new SpriteReference();

        [SerializeField]
        private Sprite _InjuredSoldierSprite;

        /// <summary>
        /// Little bigger soldier sprite, displayed in injured soldier panel.
        /// </summary>
        [SerializeField]
        private Sprite _InjuredSoldierBigSprite;

        [SerializeField]
        private GameObject _SpawnPrefab;

        private int _LevelModifier = 0;

        private SoldierProperties _CurrentSoldierProperties = null;

        /// <summary>
        /// <para> Data containing images, texts and all other stuff for specialization info gui. </para>
        /// <para> Specialization info gui is displayed after soldier's specialization was unlocked. </para>
        /// </summary>
        [SerializeField, FormerlySerializedAs("_SpecializationGuiData")]
        public InfoPopupGuiDataSoldierSpecialization.SoldierSpecialAbilityData _SpecialAbilityGuiData = new InfoPopupGuiDataSoldierSpecialization.SoldierSpecialAbilityData();

        private SpecialAbilityDataBase _CurrentSpecialAbilityData = null;

        /// <summary>
        /// Invoked after the injured soldiers count has changed. Integer specifies number of injured soldiers.
        /// </summary>
        public OnInjuredSoldiersCountChangedDelegate _OnInjuredSoldiersCountChanged = null;
        #endregion Source data

        #region runtime data
        private int _InjuredSoldiers = 0;

        private SkillTree _SkillTree = new SkillTree();

		/// <summary>
		/// The purchase config for elite status.
		/// </summary>
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _EliteStatusPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

        /// <summary>
        /// Bad icon for purchase.
        /// </summary>
        [SerializeField]
        private Sprite _SkillPurchaseBadIcon;

        /// <summary>
        /// Invoked when skill is acivated by the player.
        /// </summary>
        public System.Action<SkillDataHandlerBase> _OnSkillActivatedEvent = null;
        #endregion runtime data
        #endregion

        #region abstract
        /// <summary>
        /// Returns the name of the soldier - type of the soldier, e.g. basic soldier, specialized...
        /// </summary>
        public abstract string SoldierName { get; }

        public abstract BuildingDataHandlerBase BuildingDataHandler{get;}
        public abstract int MaxSoldierLevel { get; set; }

        /// <summary>
        /// Returns the soldier level data base for given soldier level.
        /// </summary>
        public abstract SoldierLevelDataBase GetSoldierLevelDataBase( int level );

        /// <summary>
        /// Returns the upgrade gui properties for given level. Typically for special ability.
        /// </summary>
        public abstract BuildingUpgradeGUIProperty GetSpecialAbilityUpgradeGUIProperty( int level );

        #endregion
        #region IUnitCreationDataHandler implements

        /// <returns> Returns the sprite which should be visible in profile area after creating such unit is started. </returns>
        Sprite IUnitCreationDataHandler.ProfileSprite { get { return SoldierProfileSprite; } }

        /// <returns> Returns the sprite which should be visible in queue slot for unit being created. </returns>
        Sprite IUnitCreationDataHandler.InjuredSprite { get { return InjuredSoldierSprite; } }

        /// <returns> Returns true if unit can be created right now, false otherwise. </returns>
        bool IUnitCreationDataHandler.CanStartCreating()
        {
            // For this handler, "creating" a unit means healing one. It is possible only while
            // some injured soldier is not yet counted by the hospital.
            return this.CalcInjuredNotHealedSoldiersCount() > 0;
        }

        /// <returns> Returns true if unit can be created right now, false otherwise. </returns>
        bool IUnitCreationDataHandler.CanStartCreating(int slotIndex)
        {
            // Slot checks and the start of healing are handed to the hospital, which owns the
            // beds.
            return GameData.Get().HospitalDataHandler.CanStartHealingSoldier(this, slotIndex);
        }

        /// <summary>
        /// Starts creating new unit.
        /// </summary>
        void IUnitCreationDataHandler.StartCreating()
        {
            GameData.Get().HospitalDataHandler.StartHealingSoldier(this);
        }

        /// <summary>
        /// Starts creating new unit.
        /// </summary>
        void IUnitCreationDataHandler.StartCreating(int slotIndex)
        {
            GameData.Get().HospitalDataHandler.StartHealingSoldier(this, slotIndex);
        }

        int IUnitCreationDataHandler.GetFirstFreeSlotIndex()
        {
            // The first free bed index from the hospital serves as the first free creation slot.
            return GameData.Get().HospitalDataHandler.GetFirstFreeBedIndex();
        }
        #endregion

        #region doesn't need inspector
        /// <summary>
        /// Returns this soldier's profile sprite. Profile sprite is displayed in general lists alongside name and other data.
        /// </summary>
        public Sprite SoldierProfileSprite { get { return _SoldierProfileSprite; } }

        /// <summary>
        /// Returns this soldier's standard sprite. Standard sprite is displayed in ingame elements, like the ingame preview panel.
        /// </summary>
        public Sprite SoldierStandardSprite { get { return _SoldierStandardSprite; } }

        public SpriteReference StandardIcon { get { return _StandardIcon; } }

        public SpriteReference FullBodyImage { get { return _FullBodyImage; } }

        public Sprite InjuredSoldierSprite { get { return _InjuredSoldierSprite; } }

        public Sprite InjuredSoldierBigSprite { get { return _InjuredSoldierBigSprite; } }

        public GameObject SpawnPrefab { get { return _SpawnPrefab; } }

        /// <summary>
        /// This is null when the building handler does not implement ISoldierBuildingDataHandler.
        /// </summary>
        public ISoldierBuildingDataHandler SoldierBuildingDataHandler { get { return BuildingDataHandler as ISoldierBuildingDataHandler; } }
        #endregion

        #region IGameDataWithSkillTree implements

        /// <summary>
        /// Returns the Purchase config for elite status.
		/// </summary>
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig { get { return _EliteStatusPurchaseConfig; } }

        /// <summary>
        /// Returns the cost for elite status.
		/// </summary>
		public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig { get { return _EliteStatusPurchaseCostConfig; } }
        
		/// <summary>
		/// Returns the purchase bad icon for skills.
		/// </summary>
		public Sprite SkillPurchaseBadIcon { get { return _SkillPurchaseBadIcon; } }
        #endregion

        /// <summary>
        /// This only chains to the base constructor. All setup happens in Initialize.
        /// </summary>
        protected SoldierDataHandlerBase()
            : base()
        {
        }

        #region overrides

        public override void Initialize()
        {
            base.Initialize();

            // A mismatch is only logged. Initialization continues with both values as they are.
            if ( this.MaxSoldierLevel != this.BuildingDataHandler.MaxBuildingLevel )
            {
                Debug.LogError( TAG + "{0}: maximal level of building ({1}) and soldier data ({2}) are different!".Format_(
                    this.name,
                    this.BuildingDataHandler.MaxBuildingLevel,
                    this.MaxSoldierLevel ), this );
            }

            // Every building level change recalculates all level-based values.
            this.BuildingDataHandler._OnBuildingLevelChanged += this.OnBuildingLevelChanged;
            // The skill tree is initialized before the first recalculation, because the property
            // and ability calculations read skill modifiers from it.
            this.Initialize_SkillTree();
            // This must run before Initialize_InjuredSoldiers below. It sets SoldierCapacity, and
            // the injured setter clamps the loaded count against that capacity.
            this.UpdateLevelBasedValues();

            // The saved injured count is read only after capacity is known. Reading it earlier
            // would clamp it against the previous capacity, which is 0 on a fresh instance.
            this.Initialize_InjuredSoldiers();
        }

        public virtual void InitializeAfterBuilding()
        {
            // This keeps the same order as Initialize: capacity first, then the injured count
            // reloaded from the save and clamped to it.
            this.UpdateLevelBasedValues();
            this.Initialize_InjuredSoldiers();
        }

        /// <remarks> Be sure to call the inherited method if you are overriding this! </remarks>
        protected virtual void UpdateLevelBasedValues()
        {
            UpdateLevelBasedValues_Base();
            UpdateLevelBasedValues_SoldierProperties();
            UpdateLevelBasedValues_SpecialAbility();
        }

        #endregion

        #region IPlayerSpawnableUnit implements
        /// <summary>
        /// Gets the sprite that represents this unit in the player UI. It is prefered that there are no alpha pixels between the child visual elements.
        /// </summary>
        public Sprite SpawnableUnitIcon { get { return SoldierStandardSprite; } }

        public SpriteReference SpawnableUnitBigIcon { get { return StandardIcon; } }

        /// <summary>
        /// Gets the value indicating whether the unit is available to the player for spawning.
        /// </summary>
        public bool IsSpawnableUnitAvailable { get { return this.IsSoldierCreated; } }

        /// <summary>
        /// Gets the current commands points cost of this unit. These should get changed on upgrades for example.
        /// </summary>
        public int SpawnableUnitCommandsPointCost { get { return CurrentSoldierProperties._CommandPointsCost; } }

        /// <summary>
        /// Gets the maximum health gui value of this unit. This value is used in elements like the WorldSpawnableUnitPanel to 
        /// compare with other variables for example (Max fully contained with healthbar).
        /// </summary>
        public int SpawnableUnitMaxHealthGuiValue { get { return CurrentSoldierProperties._Health; } }

        /// <summary>
        /// Gets the current strength gui value of this unit. This value is used in elements like the WorldSpawnableUnitPanel to
        /// compare with other gui values and determine the number of strength stars displayed any more.
        /// </summary>
        public int SpawnableUnitStrengthGuiValue { get { return CurrentSoldierProperties._Damage; } }

        /// <summary>
        /// Gets the units remaining to be used. These are displayed in WorldSpawnableUnitPanel.
        /// </summary>
        public int RemainingUnits { get { return HealthySoldiers; } }

        public GameObject GetSpawnableUnitPrefab()
        {
            return SpawnPrefab;
        }
        #endregion

        #region soldier level mechanics
        /// <summary>
        /// Level modifier can be used to modify the current soldier level. E.g. it can be used for attack missions,
        /// where the difficulty is higher than city's difficulty.
        /// </summary>
        public int LevelModifier { get { return _LevelModifier; } set { _LevelModifier = value; UpdateLevelBasedValues(); } }
        #endregion

        /// <summary>
        /// Returns the value indicating whether this soldier is created.
        /// </summary>
        public bool IsSoldierCreated { get { return CurrentLevel >= _MinSoldierLevel; } }

        public int CurrentSoldierBuildingLevel { get { return BuildingDataHandler.BuildingLevel; } }

        /// <summary>
        /// Number of all soldiers available. How many priests we have, how many guerrillas...
        /// </summary>
        public int SoldierCapacity { get; private set; }

        #region regular soldier methods

        /// <summary>
        /// Returns the level data base for current level.
        /// </summary>
        public SoldierLevelDataBase GetSoldierCurrentLevelDataBase()
        {
            return GetSoldierLevelDataBase( CurrentLevel );
        }

        /// <summary>
        /// Returns the level data base for first level.
        /// </summary>
        public SoldierLevelDataBase GetSoldierFirstLevelDataBase()
        {
            return GetSoldierLevelDataBase( _MinSoldierLevel );
        }

        /// <summary>
        /// Returns the level data base for max level.
        /// </summary>
        public SoldierLevelDataBase GetSoldierMaxLevelDataBase()
        {
            return GetSoldierLevelDataBase( MaxSoldierLevel );
        }

        /// <summary>
        /// Updates values only based on level.
        /// </summary>
        private void UpdateLevelBasedValues_Base()
        {
            if ( IsSoldierCreated == false )
            {
                // An uncreated soldier has no capacity. Setting capacity to 0 first means the
                // injured count written next also clamps to 0. That reset is not written to the
                // save.
                SoldierCapacity = 0;
                InjuredSoldiers = 0;
            }
            else
            {
                // Capacity is taken from the level table for CurrentLevel, which includes
                // LevelModifier.
                SoldierLevelDataBase sldLevelData = GetSoldierLevelDataBase( CurrentLevel );

                SoldierCapacity = sldLevelData._SoldierCapacity;
            }
        }

        private void OnBuildingLevelChanged( string buildingName, int newBuildingLevel, int oldBuildingLevel )
        {
            UpdateLevelBasedValues();
        }
        #endregion

        #region soldier properties mechanics
        public SoldierProperties CurrentSoldierProperties
        {
            get
            {
                // This only logs. The cached value is still returned, and it holds the zero and
                // largest-int values for a level below the minimum.
                if( IsSoldierCreated == false )
                {
                    Debug.LogError("SoldierDataHandlerBase: Accessing soldier properties while soldier wasn't even created!");
                }
                return _CurrentSoldierProperties;
            }
            private set{ _CurrentSoldierProperties = value; }
        }

        public SoldierProperties CalculateSoldierProperties(
            int soldierLevel,
            SoldierPropertiesModifiers soldierPropertiesModifiers )
        {
            SoldierProperties soldierProperties = this.CreateSoldierPropertiesInstance();

            // Levels below the minimum have no table row. SetValuesFromLevelData(null) then fills
            // in zero health and damage and the largest int costs.
            if( soldierLevel >= _MinSoldierLevel )
            {
                soldierProperties.SetValuesFromLevelData( GetSoldierLevelDataBase( soldierLevel ) );
            }
            else
            {
                soldierProperties.SetValuesFromLevelData( null );
            }
            // These values come from the level-independent base data. They are assigned after the
            // level data, so they override anything SetValuesFromLevelData might have set for the
            // same fields.
            soldierProperties._Armor = _SoldierBaseProperties._Armor;
            soldierProperties._MovementSpeed = _SoldierBaseProperties._MovementSpeed;
            soldierProperties._AttackSpeed = _SoldierBaseProperties._AttackSpeed;
            soldierProperties._DamageTakenWhileMoving = _SoldierBaseProperties._DamageTakenWhileMoving;

            // A clone is taken so that each result gets its own list rather than the one held by
            // the base data.
            soldierProperties._DamageOverDistance = _SoldierBaseProperties._DamageOverDistance.Clone();

            // Modifiers are applied last, over both the level values and the base values.
            soldierPropertiesModifiers.ModifySoldierProperties( ref soldierProperties );

            return soldierProperties;
        }

        public SoldierProperties CalculateSoldierProperties( int soldierLevel )
        {
            // Hospital and arsenal bonuses are merged into one modifier set and applied inside the
            // inner calculation.
            SoldierPropertiesModifiers soldierPropertiesModifiers = new SoldierPropertiesModifiers();
            this.CombineWithHospitalPropertyModifiers(ref soldierPropertiesModifiers);
            this.CombineWithArsenalPropertyModifiers(ref soldierPropertiesModifiers);

            SoldierProperties soldierProperties = this.CalculateSoldierProperties(soldierLevel, soldierPropertiesModifiers);

            // Skill modifiers are applied in a separate, later pass. They act on values already
            // changed by the hospital and arsenal bonuses, not on the raw level values.
            SoldierPropertiesModifiers propertiesModifiers = new SoldierPropertiesModifiers();
            this.CombineWithSkillSoldierPropertyModifiers(ref propertiesModifiers);
            propertiesModifiers.ModifySoldierProperties(ref soldierProperties);

            return soldierProperties;
        }

        public SoldierProperties CalculateSoldierPropertiesForSkill(SoldierSkillDataHandlerBase skillDataHandler)
        {
            // This follows the same order as CalculateSoldierProperties(int), but the skill pass
            // uses the given skill as well. It always uses CurrentLevel.
            SoldierPropertiesModifiers soldierPropertiesModifiers = new SoldierPropertiesModifiers();
            this.CombineWithHospitalPropertyModifiers(ref soldierPropertiesModifiers);
            this.CombineWithArsenalPropertyModifiers(ref soldierPropertiesModifiers);

            SoldierProperties soldierProperties = this.CalculateSoldierProperties(this.CurrentLevel, soldierPropertiesModifiers);

            SoldierPropertiesModifiers propertiesModifiers = new SoldierPropertiesModifiers();
            this.CombineWithSkillSoldierPropertyModifiers(ref propertiesModifiers, skillDataHandler);
            propertiesModifiers.ModifySoldierProperties(ref soldierProperties);

            return soldierProperties;
        }
        
        private void CombineWithSkillSoldierPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
        {
            soldierPropertiesModifiers = this.SkillTree.CombineSkillPropertyModifiers(soldierPropertiesModifiers) as SoldierPropertiesModifiers;
        }
        
        private void CombineWithSkillSoldierPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers, SkillDataHandlerBase skillDataHandler)
        {
            soldierPropertiesModifiers = this.SkillTree.CombineSkillPropertyModifiers(soldierPropertiesModifiers, skillDataHandler) as SoldierPropertiesModifiers;
        }

        private void CombineWithHospitalPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
        {
            var hospitalBuildingDataHandler = GameData.Get().HospitalDataHandler;
            // Without a built hospital, no health modifier is added and health stays at the level
            // value.
            if (hospitalBuildingDataHandler.IsBuildingBuilt && hospitalBuildingDataHandler.CurrentHospitalProperties != null)
            {
                var propertyModifier = new SoldierPropertiesModifiers();
                propertyModifier._HealthModifier._AbsoluteValueModifier = 0;
                // The relative modifier is 1 plus the hospital bonus. Example: a _TroopHPBonus of
                // 0.25 gives 1.25, and the absolute part is 0. This applies only when the hospital
                // is built and has current properties.
                propertyModifier._HealthModifier._RelativeValueModifier = 1.0f + hospitalBuildingDataHandler.CurrentHospitalProperties._TroopHPBonus;

                soldierPropertiesModifiers.Combine(propertyModifier);
            }
        }

        private void CombineWithArsenalPropertyModifiers(ref SoldierPropertiesModifiers soldierPropertiesModifiers)
        {
            var arsenalBuildingDataHandler = GameData.Get().ArsenalBuildingDataHandler;
            if (arsenalBuildingDataHandler.IsBuildingBuilt)
            {
                var propertyModifier = new SoldierPropertiesModifiers();
                propertyModifier._DamageModifier._AbsoluteValueModifier = 0;
                // This works the same way for damage. Example: a _TroopDamageBonus of 0.1 gives a
                // relative modifier of 1.1. It applies only when the arsenal is built.
                propertyModifier._DamageModifier._RelativeValueModifier = 1.0f + arsenalBuildingDataHandler.CurrentPlayerProperties._TroopDamageBonus;

                soldierPropertiesModifiers.Combine(propertyModifier);
            }
        }

        public SoldierProperties CalculateSoldierProperties()
        {
            return CalculateSoldierProperties( CurrentLevel );
        }

        public SoldierProperties CalculateMaxLevelSoldierProperties()
        {
            return CalculateSoldierProperties( MaxSoldierLevel );
        }

        /// <summary>
        /// Hospital and arsenal bonuses are part of CurrentSoldierProperties, so a change in either
        /// building's properties requires a full recalculation.
        /// </summary>
        public void OnHospitalPropertiesUpdated()
        {
            UpdateLevelBasedValues();
        }

        public void OnArsenalPropertiesUpdated()
        {
            UpdateLevelBasedValues();
        }

        protected virtual SoldierProperties CreateSoldierPropertiesInstance()
        {
            return new SoldierProperties();
        }

        private void UpdateLevelBasedValues_SoldierProperties()
        {
            // This is the cached value returned by CurrentSoldierProperties. It stays unchanged
            // until UpdateLevelBasedValues runs again.
            CurrentSoldierProperties = CalculateSoldierProperties( CurrentLevel );
        }
        #endregion
        #region soldier special ability data mechanics
        /// <summary>
        /// Uses <see cref="CurrentLevel"/>, which is the same as the data of the building!
        /// </summary>
        public SpecialAbilityDataBase CurrentSpecialAbilityData
        {
            get
            {
                // As with the properties getter, this logs and still returns the field, which is
                // null when the soldier is not created.
                if (false == IsSoldierCreated)
                {
                    Debug.LogError("SoldierDataHandlerBase: Accessing soldier special ability data while soldier wasn't even created!");
                }
                return _CurrentSpecialAbilityData;
            }
            private set { _CurrentSpecialAbilityData = value; }
        }
        
        /// <summary>
        /// Gets the special ability data at the given level
        /// </summary>
        public SpecialAbilityDataBase GetSpecialAbilityDataForLevel( int level )
        {
            // This reads the raw level-table data, without the skill changes applied to
            // CurrentSpecialAbilityData.
            return GetSoldierLevelDataBase(level).SpecialAbilityDataBase;
        }

        /// <summary>
        /// Gets the max level special ability data.
        /// </summary>
        public SpecialAbilityDataBase GetSpecialAbilityDataForMaxLevel()
        {
            return GetSpecialAbilityDataForLevel(this.MaxSoldierLevel);
        }

        private void UpdateLevelBasedValues_SpecialAbility()
        {
            if ( IsSoldierCreated )
            {
				// The level-table ability data is passed through the skill tree, so skill effects
				// are part of the cached ability.
				_CurrentSpecialAbilityData = SkillTree.GetModifiedSpecialAbilityData(GetSoldierCurrentLevelDataBase().SpecialAbilityDataBase);
			}
			else
			{
                // An uncreated soldier has no ability data. The getter logs and returns null in
                // that case.
                _CurrentSpecialAbilityData = null;
            }
        }
        #endregion

        #region soldier healing functionality
        /// <summary>
        /// Returns the healthy number of soldiers.
        /// </summary>
        public int HealthySoldiers { get { return SoldierCapacity - InjuredSoldiers; } }

        public int InjuredSoldiers 
        { 
            get { return this._InjuredSoldiers; } 
            private set
            { 
                // Any value, whether loaded from the save or computed, is forced into
                // 0..SoldierCapacity. The capacity must therefore already be set for the current
                // level before this setter runs. Otherwise a saved count could be cut down to a
                // lower limit. Example: with capacity 8, a value of 11 becomes 8 and a value of -2
                // becomes 0.
                value = Mathf.Clamp( value, 0, this.SoldierCapacity );
                // The change event fires only when the clamped value really differs, so repeated
                // writes of the same count stay silent.
                if (this._InjuredSoldiers != value)
                {
                    this._InjuredSoldiers = value;

                    if (this._OnInjuredSoldiersCountChanged != null)
                    {
                        this._OnInjuredSoldiersCountChanged(this._InjuredSoldiers);
                    }
                }
            }
        }

        /// <summary>
        /// Heals soldier.
        /// </summary>
        public void HealSoldier()
        {
            HealSoldiers(1);
        }

        /// <summary>
        /// Heals many soldiers at once.
        /// </summary>
        public void HealSoldiers(int soldiersToHealCount)
        {
            // Example: 5 injured, healing 7 with capacity 10 gives max(0, 5 - 7) = 0.
            var newValue = Mathf.Clamp( InjuredSoldiers - soldiersToHealCount, 0, SoldierCapacity );

            // The clamped value is written to the save before the property changes. Listeners of
            // the change event therefore already see the persisted count. A negative count to heal
            // raises the injured number, up to capacity.
            GameSaveController.Get().SetInt(GetInjuredSoldiersSaveKey(), newValue);
            InjuredSoldiers = newValue;
        }

        public int CalcInjuredNotHealedSoldiersCount()
        {
            // Injured soldiers whose healing the hospital already counts for this type are
            // excluded. Example: 4 injured and 3 counted by the hospital leaves 1. The result
            // never drops below 0.
            return Mathf.Max(0, InjuredSoldiers - GameData.Get().HospitalDataHandler.CalcHealedSoldiersOfSoldierGameDataTypeIDCount(GameDataTypeID));
        }
        
        public void OnSoldierInjured()
        {
            // This adds one injured soldier, capped at capacity, and persists the result before
            // the count changes.
            var newValue = Mathf.Clamp( InjuredSoldiers + 1, 0, SoldierCapacity );

            GameSaveController.Get().SetInt(GetInjuredSoldiersSaveKey(), newValue);
            InjuredSoldiers = newValue;
        }

        public void Debug_InjureSoldiers(int numSoldiers)
        {
            // The same cap applies here, and a negative count lowers the injured number, down to
            // 0.
            var newValue = Mathf.Clamp(InjuredSoldiers + numSoldiers, 0, SoldierCapacity);

            GameSaveController.Get().SetInt(GetInjuredSoldiersSaveKey(), newValue);
            InjuredSoldiers = newValue;
        }

        /// <summary>
        /// Initializes the injured soldiers.
        /// </summary>
        private void Initialize_InjuredSoldiers()
        {
            // A missing save entry defaults to 0 injured.
            InjuredSoldiers = GameSaveController.Get().GetInt(GetInjuredSoldiersSaveKey(), 0);
        }

        private string GetInjuredSoldiersSaveKey()
        {
            // The key is per type. Example: a GameDataTypeID of 5 gives "5/InjuredSoldiers".
            return _InjuredSoldiersBaseSaveKey.Format_(GameDataTypeID);
        }
        #endregion

        #region skills
        private void Initialize_SkillTree()
        {
            this.SkillTree.Initialize(GetSkillSaveKeyPrefix(), this);

            // A saved elite status is reapplied on load through the same handler used when it is
            // unlocked.
            if (this.SkillTree.EliteStatusUnlocked)
            {
                this.OnUnlockedEliteStatus();
            }
        }

        private string GetSkillSaveKeyPrefix()
        {
            // This is a per-type prefix for skill save keys. Example: a GameDataTypeID of 5 gives
            // "5/Skills".
            return _SkillSaveKeyPrefixBase.Format_(GameDataTypeID);
        }
        #endregion
        #region public methods
        /// <summary>
        /// Gets the skill tree for the soldier
        /// </summary>
        public SkillTree SkillTree { get { return this._SkillTree; } }

        /// <summary>
        /// Returns the current level for soldier. Based on data from building and modifier.
        /// </summary>
        public int CurrentLevel
        {
            // The level is the building level plus the modifier. Example: building level 3 with
            // modifier 2 gives level 5. A soldier counts as created when this is at least
            // _MinSoldierLevel.
            get{ return BuildingDataHandler.BuildingLevel + _LevelModifier; }
        }
        #endregion

        public virtual void OnRegisterSkillLists()
        {
            SkillTree.RegisterSkillList(_BaseSoldierSkills);
        }

        public virtual void OnSkillActivated(SkillDataHandlerBase activtedSkillData)
        {
            // A newly activated skill can change soldier and ability values, so they are
            // recalculated before listeners are told.
            UpdateLevelBasedValues();

            if (_OnSkillActivatedEvent != null)
            {
                _OnSkillActivatedEvent(activtedSkillData);
            }
        }

        public void OnUnlockedEliteStatus()
        {
            
        }
        
        public IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
        {
            var config = BuildingUpgradeUnlockIndicatorsConfiguration.Get();
            var upgradeProperty = default(BuildingUpgradeGUIProperty);

            SoldierProperties currentProperties = CalculateSoldierProperties(level);
            // The maximum column always uses MaxSoldierLevel, including the current hospital,
            // arsenal and skill bonuses.
            SoldierProperties maxProperties = CalculateMaxLevelSoldierProperties();

            // Capacity is read straight from the level table, so no building or skill bonus
            // applies to it.
            var currentCapacity = GetSoldierLevelDataBase(level)._SoldierCapacity;
            var maxCapacity = GetSoldierLevelDataBase(this.MaxSoldierLevel)._SoldierCapacity;

            SoldierProperties previousProperties;
            int previousCapacity;
            // Level 1 and below have no previous row. The comparison baseline is then a fresh
            // SoldierProperties with zero stats and capacity 0.
            if (level > _MinSoldierLevel)
            {
                previousProperties = CalculateSoldierProperties(level - 1);
                previousCapacity = GetSoldierLevelDataBase(level - 1)._SoldierCapacity;
            }
            else
            {
                previousProperties = new SoldierProperties();
                previousCapacity = 0;
            }

            upgradeProperty._Configuration = config._HealthUpgradeConfig;
            upgradeProperty._PreviousLevelBaseValue = previousProperties._Health;
            upgradeProperty._CurrentLevelBaseValue = currentProperties._Health;
            upgradeProperty._MaxLevelBaseValue = maxProperties._Health;
            // Entries are yielded in a fixed order: health, damage, capacity, skills.
            yield return upgradeProperty;

            upgradeProperty._Configuration = config._DamageUpgradeConfig;
            upgradeProperty._PreviousLevelBaseValue = previousProperties._Damage;
            upgradeProperty._CurrentLevelBaseValue = currentProperties._Damage;
            upgradeProperty._MaxLevelBaseValue = maxProperties._Damage;
            yield return upgradeProperty;

            upgradeProperty._Configuration = config._CapacityUpgradeConfig;
            upgradeProperty._PreviousLevelBaseValue = previousCapacity;
            upgradeProperty._CurrentLevelBaseValue = currentCapacity;
            upgradeProperty._MaxLevelBaseValue = maxCapacity;
            yield return upgradeProperty;

            upgradeProperty._Configuration = config._SkillUpgradeConfig;
            // Pairs are shown as single skills. Example: 3 pairs at a level shows 6. For level 1,
            // this asks about level 0.
            upgradeProperty._PreviousLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level - 1) * 2;
            upgradeProperty._CurrentLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(level) * 2;
            upgradeProperty._MaxLevelBaseValue = this.SkillTree.CalculateSkillPairCountForLevel(this.MaxSoldierLevel) * 2;
            yield return upgradeProperty;
        }

        #region nested classes
        /// <summary>
        /// <para> A class describing and holding all the level-dependand data. </para>
        /// <para> The derived type is needed for reading the level table asset. </para>
        /// </summary>
        [System.Serializable, TableEditorRowLevelData]
        public abstract class SoldierLevelDataBase
        {
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn, Tooltip("Soldier capacity on this level - how many soldiers are available for fight.")]
            public int _SoldierCapacity;
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn, Tooltip("Soldier health on this level.")]
            public int _SoldierHealth;
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn, Tooltip("Soldier damage on this level.")]
            public int _SoldierDamage;
            /// <summary>
            /// Heal time defaults to 10 for new rows.
            /// </summary>
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn]
            public int _HealTime = 10;
            [JsonProperty, SerializeField, TableEditor.ExpandColumn]
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _HealCost = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();

            [JsonProperty, SerializeField]
            public int _CommandPointsCost;

            public abstract SpecialAbilityDataBase SpecialAbilityDataBase { get; }
        }

        /// <summary>
        /// Contains all properties, which do not change with soldier's level.
        /// </summary>
        [System.Serializable]
        public class SoldierBasePropertiesData
        {
            [JsonProperty, SerializeField, Tooltip("Armor value 0 - 10")]
            public int _Armor = 1;
            [JsonProperty, SerializeField, Tooltip("m/s")]
            public float _MovementSpeed = 2.0f;
            [JsonProperty, SerializeField, Tooltip("No gameplay functionality, attack speed is mostly animation-based and there should be only \"low/med/high\" gui label - this is not implemented yet.")]
            public int _AttackSpeed = 1;
            [JsonProperty, SerializeField]
            public DamageOverDistanceList _DamageOverDistance = new DamageOverDistanceList();
            /// <summary>
            /// A value of 1.0 leaves damage taken while moving unchanged. The inspector limits the
            /// value to 0..3.
            /// </summary>
            [JsonProperty, SerializeField, Range(0.0f, 3.0f), Tooltip("Damage taken, while this soldier is moving. [modifier]")]
            public float _DamageTakenWhileMoving = 1.0f;
        }

        [System.Serializable]
        public class AIData
        {
            [HideInInspector, SerializeField]
            public float _MinTimeInIdleAfterEnteringIdle = 1.0f;
            
            [HideInInspector, SerializeField]
            public float _MaxTimeInIdleAfterEnteringIdle = 2.0f;
            
            [SerializeField, HideInInspector]
            public float _MinRetargetingInterval = 3.0f;
            
            [SerializeField, HideInInspector]
            public float _MaxRetargetingInterval = 4.0f;
        }

        [System.Serializable]
        public class SoldierPropertiesModifiers
        {
            [SerializeField]
            public GameDataPropertyModifier _HealthModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _ArmorModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _MovevementSpeedModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _AttackSpeedModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _CommandPointsCostModifier = new GameDataPropertyModifier();

            public virtual void Combine( SoldierPropertiesModifiers otherSoldierPropertiersModifiers )
            {
                // Each field combines with the matching field of the other set. The other set is
                // read and is not changed.
                _HealthModifier.Combine( otherSoldierPropertiersModifiers._HealthModifier );
                _DamageModifier.Combine( otherSoldierPropertiersModifiers._DamageModifier );
                _ArmorModifier.Combine( otherSoldierPropertiersModifiers._ArmorModifier );
                _MovevementSpeedModifier.Combine( otherSoldierPropertiersModifiers._MovevementSpeedModifier );
                _AttackSpeedModifier.Combine( otherSoldierPropertiersModifiers._AttackSpeedModifier );
                _CommandPointsCostModifier.Combine( otherSoldierPropertiersModifiers._CommandPointsCostModifier );
            }

            public virtual void ModifySoldierProperties( ref SoldierProperties properties )
            {
                // Every property is replaced by its modified value. Fields without a modifier
                // entry, such as heal time and heal cost, are left as they are.
                properties._Health = _HealthModifier.ModifyValue( properties._Health );
                properties._Damage = _DamageModifier.ModifyValue( properties._Damage );
                properties._Armor = _ArmorModifier.ModifyValue( properties._Armor );
                properties._MovementSpeed = _MovevementSpeedModifier.ModifyValue( properties._MovementSpeed );
                properties._AttackSpeed = _AttackSpeedModifier.ModifyValue( properties._AttackSpeed );
                properties._CommandPointsCost = _CommandPointsCostModifier.ModifyValue( properties._CommandPointsCost );
            }
        }

        [System.Serializable]
        public class SpecialAbilityPropertiesModifiers
        {
            [SerializeField]
            public GameDataPropertyModifier _DamageModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _SplashDamageModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _DurationModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _CooldownModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _RangeModifier = new GameDataPropertyModifier();

            [SerializeField]
            public GameDataPropertyModifier _DamageReductionModifier = new GameDataPropertyModifier();
            
            public virtual void Combine( SpecialAbilityPropertiesModifiers otherSpecialAbilityPropertiesModifiers )
            {
                _DamageModifier.Combine( otherSpecialAbilityPropertiesModifiers._DamageModifier );
                _SplashDamageModifier.Combine( otherSpecialAbilityPropertiesModifiers._SplashDamageModifier );
                _DurationModifier.Combine( otherSpecialAbilityPropertiesModifiers._DurationModifier );
                _CooldownModifier.Combine( otherSpecialAbilityPropertiesModifiers._CooldownModifier );
                _RangeModifier.Combine( otherSpecialAbilityPropertiesModifiers._RangeModifier );
                _DamageReductionModifier.Combine( otherSpecialAbilityPropertiesModifiers._DamageReductionModifier );
            }

            public virtual void ModifySpecialAbilityProperties(SpecialAbilityDataBase data)
            {
                // The ability data applies these modifiers itself, so derived ability types can
                // handle extra fields.
                data.Modify(this);
            }
        }

        /// <summary>
        /// Special ability data base for all soldiers.
        /// </summary>
        [System.Serializable]
        public class SpecialAbilityDataBase
        {
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn]
            public int _Range;
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn]
            public float _Cooldown;
            [JsonProperty, SerializeField, TableEditor.IncrementedNumberColumn]
            public int _CommandPointsCost;

            /// <summary>
            /// The range is square. Both axes use the single _Range value.
            /// </summary>
            public int MaxRangeX { get { return _Range; } }
            public int MaxRangeY { get { return _Range; } }

            public virtual void Modify(SpecialAbilityPropertiesModifiers modifier)
            {
                // Only range and cooldown respond to modifiers here. The command point cost is
                // left as it is.
                _Range = modifier._RangeModifier.ModifyValue( _Range );
                _Cooldown = modifier._CooldownModifier.ModifyValue( _Cooldown );
            }

            /// <summary>
            /// A separate instance is returned, so modifying the copy leaves the level-table data
            /// unchanged.
            /// </summary>
            public virtual SpecialAbilityDataBase Copy()
            {
                SpecialAbilityDataBase copy = new SpecialAbilityDataBase();

                copy._Range = _Range;
                copy._Cooldown = _Cooldown;
                copy._CommandPointsCost = _CommandPointsCost;

                return copy;
            }
        }

        public class SoldierProperties
        {
            public int _Health;
            public int _Damage;
            public DamageOverDistanceList _DamageOverDistance;
            public int _Armor;
            /// <summary>
            /// m/s
            /// </summary>
            public float _MovementSpeed;
            public int _AttackSpeed;
            /// <summary>
            /// Damage taken, while this soldier is moving.
            /// [modifier]
            /// </summary>
            public float _DamageTakenWhileMoving;
            public int _CommandPointsCost;
            public int _HealTime;
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _HealCost;

            /// <summary>
            /// Calculates the armor coefficient, that means the modifier used when the damage is taken by this soldier.
            /// value from 0 - 1
            /// </summary>
            public float ArmorCoefficient 
            { 
                // Each armor point removes 10% of incoming damage. Example: armor 3 gives 0.7, and
                // armor 10 or more gives 0. Negative armor is clamped to 1.
                get { return Mathf.Clamp01( 1.0f - _Armor * 0.1f ); } 
            }

            public int MaxRange
            {
                get { return _DamageOverDistance.MaxRange; } 
            }

            public float CalcDamageOverDistance(int distance)
            {
                // Example: damage 40 with a factor of 0.5 at this distance gives 20.
                return _Damage * _DamageOverDistance[distance];
            }

            public virtual void SetValuesFromLevelData(SoldierLevelDataBase levelData)
            {
                if(levelData != null)
                {
                    _Health = levelData._SoldierHealth;
                    _Damage = levelData._SoldierDamage;
                    _CommandPointsCost = levelData._CommandPointsCost;
                    _HealTime = levelData._HealTime;
                    // This holds the same configuration instance as the level row, not a copy.
                    _HealCost = levelData._HealCost;
                }
                else
                {
                    _Health = 0;
                    _Damage = 0;
                    // Without level data, costs and heal time are set to the largest int rather
                    // than 0.
                    _CommandPointsCost = System.Int32.MaxValue;
                    _HealTime = System.Int32.MaxValue;
                    // A missing level leaves no heal cost configuration.
                    _HealCost = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Delegate for invoking event after the injured soldiers count has changed. Integer is number of injured soldiers.
        /// </summary>
        public delegate void OnInjuredSoldiersCountChangedDelegate(int newInjuredSoldiersCount);
    }
}
