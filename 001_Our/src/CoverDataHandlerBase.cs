/*
 * Holds a cover type's per-level stats and derives its current properties from a cover building's
 * level, a level modifier, a cover institute HP bonus and skill tree modifiers. Initialize hooks
 * level-change events from both buildings, sets up the skill tree and then computes the cached
 * properties; later level, modifier or skill changes recompute that cache through
 * UpdateLevelBasedValues. It also keeps a saved count of created covers per type, raising its own
 * and the institute's count-changed delegates, and hands unit-creation requests to the cover
 * institute handler.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace Our
{

	/// <summary>
	/// With OptIn, Newtonsoft.Json serializes only members marked JsonProperty; the sprites, prefab
	/// and purchase config below are left to Unity serialization only.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class CoverDataHandlerBase : GameDataHandlerBase,
	                                            IGameDataWithSkillTree, 
												IPlayerSpawnableUnit,
	                                            IUnitCreationDataHandler
	{
		private const string TAG = "CoverDataHandlerBase: ";
		
		
		/// <summary>
		/// Levels are 1-based: level n reads CoverUpgradeLevels[n - 1], and any level below 1 means
		/// the cover is not created.
		/// </summary>
		public const int _MinLevel = 1;
		
		/// <summary>
		/// The template is formatted with GameDataTypeID, so each cover type keeps its own
		/// created-cover count.
		/// </summary>
		private const string _CreatedCoversCountSaveKeyBase = "{0}/created_covers";

		#region [SERIALIZATION] 
		[SerializeField][JsonProperty]
		private BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration _EliteStatusPurchaseCostConfig;
		[JsonProperty][SerializeField]
		protected List<CoverSkillDataHandlerBase> _CoverSkillList;
		#endregion
	
		
		
		
		[SerializeField]
		private Sprite _CoverSprite;
		[SerializeField]
		private Sprite _CoverProfileSprite;
		[SerializeField]
		private Sprite _CoverBigSprite;
		[SerializeField]
		private SpriteReference _CoverBigIcon = new SpriteReference();
		[SerializeField]
		private Sprite _CoverTypeSprite;
		
		[SerializeField]
		private GameObject _SpawnPrefab;
		
		
		[SerializeField]
		private LocalisedString _CoverSkinDescription;
		
		
		#region attributes
		public delegate void OnCoverLevelChangedDelegate( int newCoverLevel, int oldCoverLevel );
		/// <summary>
		/// Starts as a no-op lambda so InitializeLevel can invoke it without a null check.
		/// </summary>
		public OnCoverLevelChangedDelegate _OnCoverLevelChanged = (int newCoverLevel, int oldCoverLevel) => {};
		
		
		
		/// <summary>
		/// Added to the building level in CurrentLevel; set it through LevelModifier so the cached
		/// properties are recomputed.
		/// </summary>
		protected int _LevelModifier;
		
		/// <summary>
		/// Cached result of CalculateCurrentPlayerCoverProperties, refreshed by UpdateLevelData.
		/// </summary>
		private CoverProperties _CurrentPlayerCoverProperties;
		
		private SkillTree _SkillTree;
		
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _EliteStatusPurchaseConfig;
		
		[SerializeField]
		private Sprite _SkillPurchaseBadIcon;
		
		public System.Action<SkillDataHandlerBase> _OnSkillActivatedEvent;
		
		
		public delegate void OnCreatedCoversCountChangedDelegate( CoverDataHandlerBase coverDataHandler, int newCoverCount, int oldCoverCount );
		/// <summary>
		/// Null until someone subscribes; ChangeCreatedCoversCount checks for null before invoking.
		/// </summary>
		public OnCreatedCoversCountChangedDelegate _OnCreatedCoversCountChanged;
		#endregion
		
		
		public abstract string CoverName { get; }
		
		public abstract BuildingDataHandlerBase CoverBuildingHandler { get; }
		
		
		
		protected abstract string CoverLevelSaveKey { get; }
		
		/// <summary>
		/// One entry per level, entry i describing level i + 1; its Count is MaxLevel.
		/// </summary>
		protected abstract List<CoverLevelData> CoverUpgradeLevels { get; }
		
		
		/// <summary>
		/// One table row per cover level; _MaxHealth is rounded to an int and _TimeToCreateCover
		/// stored as a float when properties are calculated.
		/// </summary>
		[System.Serializable][Our.TableEditor.RowData]
		public class CoverLevelData
		{
			[SerializeField][JsonProperty]
			public int _CommandPointsCost;
			[JsonProperty][SerializeField]public float _MaxHealth = 100.0f;
			[JsonProperty]
            [Tooltip("Armor value 0-10")]
			[SerializeField]public int _Armor = 2;
			[JsonProperty][SerializeField]
			public int _CoverCapacity;
			[JsonProperty][SerializeField]
			public int _TimeToCreateCover = 10;

			[Our.TableEditor.ExpandColumn][JsonProperty][SerializeField]
			public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _CreateCoverCost;
		}
		
		/// <summary>
		/// Each modifier is applied to its matching field; Combine merges another set field by
		/// field into this one.
		/// </summary>
		[System.Serializable]
		public class CoverPropertiesModifiers
		{
			[JsonProperty][SerializeField]
			public GameDataPropertyModifier _MaxHealthModifier = new GameDataPropertyModifier();
			[JsonProperty][SerializeField]
            [FormerlySerializedAs("_DamageReductionModifier")]
			public GameDataPropertyModifier _ArmorModifier = new GameDataPropertyModifier();
			[SerializeField][JsonProperty]
			public GameDataPropertyModifier _CommandPointsCostModifier = new GameDataPropertyModifier();
			[SerializeField][JsonProperty]
			public GameDataPropertyModifier _CoverCapacityModifier = new GameDataPropertyModifier();
			
			public void Combine( CoverPropertiesModifiers otherCoverLevelDataPropertiesModifiers )
			{
				_MaxHealthModifier.Combine( otherCoverLevelDataPropertiesModifiers._MaxHealthModifier );

                _ArmorModifier.Combine(otherCoverLevelDataPropertiesModifiers._ArmorModifier);

				_CommandPointsCostModifier.Combine( otherCoverLevelDataPropertiesModifiers._CommandPointsCostModifier );
				_CoverCapacityModifier.Combine( otherCoverLevelDataPropertiesModifiers._CoverCapacityModifier );
			}
		   
			/// <summary>
			/// CoverProperties is a class, so the passed object itself is changed and returned;
			/// callers may ignore the return value.
			/// </summary>
			public CoverProperties ModifyCoverProperties( CoverProperties properties )
			{
				properties._MaxHealth = _MaxHealthModifier.ModifyValue( properties._MaxHealth );
				properties._Armor = _ArmorModifier.ModifyValue(properties._Armor);
				properties._CommandPointsCost = _CommandPointsCostModifier.ModifyValue( properties._CommandPointsCost );
				properties._CoverCapacity = _CoverCapacityModifier.ModifyValue( properties._CoverCapacity );

				return properties;
			}
		};
		
		/// <summary>
		/// A reference type: the cached instance returned by CurrentPlayerCoverProperties is the
		/// same object each time until the next recompute.
		/// </summary>
		public class CoverProperties
		{
			public int _MaxHealth;
            public int _Armor;
		    public int _CommandPointsCost;
		    public int _CoverCapacity;
			
			/// <summary>
			/// Kept as a float so modifiers can act on it; TimeToCreateCover rounds it, e.g. 9.6
			/// becomes 10.
			/// </summary>
			public float _TimeToCreateCoverRaw;
			public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _CreateCoverCost;

			public int TimeToCreateCover
			{
				get
				{
					return Mathf.RoundToInt( _TimeToCreateCoverRaw );
				}
			}
		}
		
		/// <summary>
		/// Gives the serialized collections and configs non-null starting values before any data is
		/// loaded into them.
		/// </summary>
		protected CoverDataHandlerBase()
		{
			_CoverSkinDescription = new LocalisedString( string.Empty );
			
			_SkillTree = new SkillTree();
			
			_EliteStatusPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();
			
			_EliteStatusPurchaseCostConfig = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration();
			
			_CoverSkillList = new List<CoverSkillDataHandlerBase>();
		}



		/// <summary>
		/// Formatted with GameDataTypeID to give the skill tree its save-key prefix.
		/// </summary>
		private static string _CoverSkillPrefixSaveKeyBase = "{0}/cover_skills";



		#region IUnitCreationDataHandler implementation
		Sprite IUnitCreationDataHandler.ProfileSprite
		{
			get
			{
				return CoverProfileSprite;
			}
		}

		Sprite IUnitCreationDataHandler.InjuredSprite
		{
			get
			{
				return CoverSprite;
			}
		}

        /// <summary>
        /// Needs a created cover and free capacity left after subtracting covers already being
        /// created.
        /// </summary>
        bool IUnitCreationDataHandler.CanStartCreating()
        {
            return IsCoverCreated && CalcFreeNotCreatedCoverCapacity() > 0;
        }

        /// <summary>
        /// The slot-based overloads and GetFirstFreeSlotIndex pass this cover to the cover
        /// institute handler, which owns the creation slots.
        /// </summary>
        bool IUnitCreationDataHandler.CanStartCreating( int slotIndex )
        {
            return GameData.Get().CoverBuildingDataHandler.CanStartCreatingCover( this, slotIndex );
        }

        void IUnitCreationDataHandler.StartCreating()
        {
            GameData.Get().CoverBuildingDataHandler.CreateCover( this );
        }

        void IUnitCreationDataHandler.StartCreating( int slotIndex )
        {
            GameData.Get().CoverBuildingDataHandler.CreateCover( this, slotIndex );
        }

        int IUnitCreationDataHandler.GetFirstFreeSlotIndex()
        {
            return GameData.Get().CoverBuildingDataHandler.FindFreeSlotForCreatingCover();
        }
		#endregion


		#region Public Properties

		public Sprite CoverSprite
		{
			get
			{
				return _CoverSprite;
			}
		}
		
		public Sprite CoverProfileSprite
		{
			get
			{
				return _CoverProfileSprite;
			}
		}
		
		public Sprite CoverBigSprite
		{
			get
			{
				return _CoverBigSprite;
			}
		}
		
		public Sprite CoverTypeSprite
		{
			get
			{
				return _CoverTypeSprite;
			}
		}
		
		public GameObject SpawnPrefab
		{
			get
			{
				return _SpawnPrefab;
			}
		}
		
		public LocalisedString CoverSkinDescription
		{
			get
			{
				return _CoverSkinDescription;
			}
		}
		#endregion
		
		
		public override void Initialize()
		{
			// The institute's HP bonus feeds CombineWithCoverInstituteProperties, so its level
			// changes must also refresh the cache.
			GameData.Get().CoverBuildingDataHandler._OnBuildingLevelChanged += OnCoverInstituteBuildingLevelChanged;
			
			// Only logs the mismatch; initialization goes on.
			if ( MaxLevel != CoverBuildingHandler.MaxBuildingLevel )
			{
				Debug.LogError( TAG + "{0}: maximal level of building ({1}) and cover data ({2}) are different!".Format_( name, 
				                                                                                                          CoverBuildingHandler.MaxBuildingLevel, MaxLevel), this );
			}
			
			base.Initialize();
			
			// Runs before InitializeLevel because computing properties combines skill tree
			// modifiers, which need the tree initialized with its save key.
			InitializeSkillTree();
			
			InitializeLevel();
		}
		
		/// <summary>
		/// The base version only recomputes the cached properties; overrides can refresh more
		/// values.
		/// </summary>
		protected virtual void UpdateLevelBasedValues()
		{
			UpdateLevelData();
		}
		
		
		private void OnCoverInstituteBuildingLevelChanged( string buildingName, 
		                                                  int newBuildingLevel, int oldBuildingLevel )
		{
			UpdateLevelBasedValues();
		}
		
		
		// IPlayerSpawnableUnit funcs
		
		#region IPlayerSpawnableUnit interface implementation
		public Sprite SpawnableUnitIcon
		{
			get
			{
				return CoverSprite;
			}
		}
		
		public SpriteReference SpawnableUnitBigIcon
		{
			get
			{
				return _CoverBigIcon;
			}
		}
		
		public bool IsSpawnableUnitAvailable
		{
			get
			{
				return IsCoverCreated;
			}
		}
		
		public int SpawnableUnitCommandsPointCost
		{
			get
			{
				return CurrentPlayerCoverProperties._CommandPointsCost;
			}
		}
		
		public int SpawnableUnitMaxHealthGuiValue
		{
			get
			{
				return Mathf.RoundToInt( CurrentPlayerCoverProperties._MaxHealth );
			}
		}
		
		public int SpawnableUnitStrengthGuiValue
		{
			get
			{
				return 0;
			}
		}
		
		
		/// <summary>
		/// Reads the saved created-cover count, not a live count of spawned units.
		/// </summary>
		public int RemainingUnits
		{
			get
			{
				return GetCreatedCoversCount();
			}
		}
		
		
		public GameObject GetSpawnableUnitPrefab()
		{
			return _SpawnPrefab;
		}
		#endregion
		
		public int CurrentLevel
		{
			get
			{
				// Building level plus modifier, capped at MaxLevel: building 3 and modifier 1 with
				// MaxLevel 5 gives 4, building 5 and modifier 1 gives 5. There is no lower bound,
				// so a level of 0 means not created.
				return Mathf.Min( CoverBuildingHandler.BuildingLevel + _LevelModifier, MaxLevel );
			}
		}
		
		public int MaxLevel
		{
			get
			{
				return CoverUpgradeLevels.Count;
			}
			set
			{
				CoverUpgradeLevels.SetSize( value );
			}
		}
	
		public bool IsCoverCreated
		{
			get
			{
				return CurrentLevel >= _MinLevel;
			}
		}

        public int LevelModifier
        {
            get
            {
                return _LevelModifier;
            }
			set
			{
				_LevelModifier = value;

				// Recomputes right away so the cached properties match the new level.
				UpdateLevelBasedValues();
			}
        }

		#region Cover Properties Functions
        
        /// <summary>
        /// Subscribes to the cover building, fills the cache, then fires _OnCoverLevelChanged with
        /// _MinLevel as the old level, so listeners receive (CurrentLevel, 1) at start.
        /// </summary>
        private void InitializeLevel()
        {
            CoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
            
            int oldLevel = _MinLevel;
            
            UpdateLevelBasedValues();

            _OnCoverLevelChanged( CurrentLevel, oldLevel );
        }
        
        
        private void OnCoverBuildingLevelChanged( string buildingName, int newBuildingLevel, int oldBuildingLevel )
        {
            UpdateLevelBasedValues();
        }
        
        public CoverProperties CurrentPlayerCoverProperties
        {
            get
            {
                // Only logs: the cached object is still returned, holding the not-created values
                // from CalculateCoverProperties (zero health, armor and capacity).
                if ( IsCoverCreated == false )
                {
                    Debug.LogError( "CoverDataHandlerBase: Accessing cover data while the cover is not even created!" );
                }
                
                return _CurrentPlayerCoverProperties;
            }
            
            private set
            {
                _CurrentPlayerCoverProperties = value;
            }
        }

		public float GetMaxHealth
		{
			get
			{
				// _MaxHealth is an int, widened to float here.
				return CurrentPlayerCoverProperties._MaxHealth;
			}
		}

        public float GetArmor
        {
            get
            {
                return CurrentPlayerCoverProperties._Armor;
            }
        }

        public float GetArmorCoefficient
        {
            get
            {
                return ComputeArmorCoefficient(GetArmor);
            }
        }

        /// <summary>
        /// Share of damage that gets through the armor: each armor point up to 10 absorbs a tenth of the damage.
        /// </summary>
        /// <param name="armor">Value between 0 and 10</param>
        /// <returns></returns>
        public static float ComputeArmorCoefficient(float armor)
        {
            // Armor 2 gives 0.8 and armor 15 is capped at 10 and gives 0; there is no lower cap,
            // so armor -2 gives 1.2.
            float coefficient = 1.0f - (Mathf.Min(armor, 10.0f) * 0.1f);
            
            return coefficient;
        }

        
        /**
 * Calculate cover properties for a given level.
 */
		public CoverProperties CalculateCoverProperties( CoverPropertiesModifiers propertiesModifiers, int level )
		{
			// Starts from a fresh object, so the modifiers below never touch the table rows' own
			// values.
			CoverProperties coverProperties = new CoverProperties();
			
			if ( level >= _MinLevel )
			{
				// Level 3 reads index 2; a level above MaxLevel is out of range for the list
				// indexer and throws.
				CoverLevelData coverLevelData = CoverUpgradeLevels[level - _MinLevel];
				
				coverProperties._Armor = coverLevelData._Armor;
				// The float health is rounded, e.g. 99.6 becomes 100.
				coverProperties._MaxHealth = Mathf.RoundToInt( coverLevelData._MaxHealth );
				coverProperties._CommandPointsCost = coverLevelData._CommandPointsCost;
				coverProperties._CoverCapacity = coverLevelData._CoverCapacity;
				coverProperties._TimeToCreateCoverRaw = coverLevelData._TimeToCreateCover;
				// The cost configuration is shared by reference with the level row, not copied.
				coverProperties._CreateCoverCost = coverLevelData._CreateCoverCost;
			}
			else
			{
				// Below level 1 the cover gets zero health, armor and capacity, int.MaxValue for
				// command cost and creation time, and no creation cost.
				coverProperties._Armor = 0;
				coverProperties._MaxHealth = 0;
				coverProperties._CommandPointsCost = int.MaxValue;
				coverProperties._CoverCapacity = 0;
				coverProperties._TimeToCreateCoverRaw = int.MaxValue;
				coverProperties._CreateCoverCost = null;
			}
			
			CoverProperties finalCoverProperties = propertiesModifiers.ModifyCoverProperties( coverProperties );

            return finalCoverProperties;
		}

        /// <summary>
        /// Uses only the modifiers passed in, at CurrentLevel; institute and skill modifiers are
        /// not added here.
        /// </summary>
        public CoverProperties CalculateCoverProperties(CoverPropertiesModifiers propertiesModifiers)
        {
            return CalculateCoverProperties(propertiesModifiers, CurrentLevel);
        }
        
        /// <summary>
        /// Works in two passes: the institute HP bonus goes in with the level values, then skill
        /// modifiers are applied on top of that result. The second ModifyCoverProperties changes
        /// coverProperties in place, which is why its return value is not kept.
        /// </summary>
        public CoverProperties CalculateCoverProperties(int level)
        {
            CoverPropertiesModifiers coverPropertiesModifiers = new CoverPropertiesModifiers();

            CombineWithCoverInstituteProperties( coverPropertiesModifiers );
            
            CoverProperties coverProperties = CalculateCoverProperties(coverPropertiesModifiers, level);

            CoverPropertiesModifiers skillCoverPropertiesModifiers = new CoverPropertiesModifiers();

            CombineWithSkillCoverPropertyModifiers(ref skillCoverPropertiesModifiers);
            
            skillCoverPropertiesModifiers.ModifyCoverProperties( coverProperties );
            
            return coverProperties;
        }

		public CoverProperties CalculateMaxCoverProperties()
		{
			return CalculateCoverProperties( MaxLevel );
		}

		public CoverProperties CalculateCurrentPlayerCoverProperties()
		{
			return CalculateCoverProperties( CurrentLevel );
		}
			
		/**
  		 * While calculating cover properties with a respect to a skill, the corresponding skill needs to be instantiated
		 */
		public CoverProperties CalculateCurrentPlayerCoverPropertiesWithSkill( CoverSkillDataHandlerBase skillDataHandler )
		{
			CoverPropertiesModifiers coverPropertiesModifiers = new CoverPropertiesModifiers();

			CombineWithCoverInstituteProperties( coverPropertiesModifiers );
			
			// Uses CurrentLevel; the skill modifiers, including the given skill, are then applied
			// to this object in place.
			CoverProperties coverProperties = CalculateCoverProperties( coverPropertiesModifiers );

			CoverPropertiesModifiers skillCoverPropertiesModifiers = new CoverPropertiesModifiers();
			
			CombineWithSkillCoverPropertyModifiers( ref skillCoverPropertiesModifiers, skillDataHandler );
			
			skillCoverPropertiesModifiers.ModifyCoverProperties( coverProperties );
			
			return coverProperties;
		}

		/// <summary>
		/// Lets outside code force a recompute when factors that affect the properties change.
		/// </summary>
		public void OnCoverFactoryPropertiesUpdated()
		{
			UpdateLevelBasedValues();
		}
		
		/// <summary>
		/// Adds a relative health modifier only when the institute is built: a bonus of 0.2 gives a
		/// relative value of 1.2 with absolute 0. The passed object is the one combined into and
		/// returned, and the callers rely on that, ignoring the return value.
		/// </summary>
		private CoverPropertiesModifiers CombineWithCoverInstituteProperties( CoverPropertiesModifiers coverPropertiesModifiers )
		{
			CoverInstituteBuildingDataHandler coverInstituteBuildingDataHandler = GameData.Get().CoverBuildingDataHandler;
			
			if ( coverInstituteBuildingDataHandler.IsBuildingBuilt == true )
			{
				CoverPropertiesModifiers coverInstitutePropertiesModifiers = new CoverPropertiesModifiers();

				coverInstitutePropertiesModifiers._MaxHealthModifier._AbsoluteValueModifier = 0;
				coverInstitutePropertiesModifiers._MaxHealthModifier._RelativeValueModifier = 1 + coverInstituteBuildingDataHandler.CurrentBuildingData._CoverHPBonus;
				coverPropertiesModifiers.Combine( coverInstitutePropertiesModifiers );
			}
			
			return coverPropertiesModifiers;
		}
		
		
		private void UpdateLevelData()
		{
            // Replaces the cache with current-level values including institute and skill
            // modifiers.
            CurrentPlayerCoverProperties = CalculateCurrentPlayerCoverProperties();
		}
		
		#endregion
		
		
		#region skill tree
		
		private void InitializeSkillTree()
		{
			SkillTree.Initialize( GetCoverSkillPrefixSaveKey(), this );
		}
		

		
		private string GetCoverSkillPrefixSaveKey()
		{
			// The prefix is per cover type, so each type keeps its own saved skill state.
			return _CoverSkillPrefixSaveKeyBase.Format_( GameDataTypeID );
		}
		
		
		public SkillTree SkillTree
		{
			get
			{
				return _SkillTree;
			}
		}
		
		
		
		public GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig
		{
			get
			{
				return _EliteStatusPurchaseConfig;
			}
		}
		
		public BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig
		{
			get
			{
				return _EliteStatusPurchaseCostConfig;
			}
		}
		
		
		public Sprite SkillPurchaseBadIcon
		{
			get
			{
				return _SkillPurchaseBadIcon;
			}
		}
		
		
		
		/// <summary>
		/// The ref lets the result replace the caller's variable; if the tree returns something
		/// that is not CoverPropertiesModifiers, the as cast leaves it null.
		/// </summary>
		public void CombineWithSkillCoverPropertyModifiers( ref CoverPropertiesModifiers coverPropertyModifiers )
		{
			coverPropertyModifiers = SkillTree.CombineSkillPropertyModifiers( coverPropertyModifiers ) as CoverPropertiesModifiers;
		}
		
		/// <summary>
		/// Same as the overload above, but also passes a specific skill for the tree to combine.
		/// </summary>
		public void CombineWithSkillCoverPropertyModifiers( ref CoverPropertiesModifiers coverPropertyModifiers, SkillDataHandlerBase skillDataHandler )
		{
			coverPropertyModifiers = SkillTree.CombineSkillPropertyModifiers( coverPropertyModifiers, skillDataHandler ) as CoverPropertiesModifiers;
		}
		
		
		
		public virtual void OnRegisterSkillLists()
		{
			// Hands this cover's serialized skill list to the tree.
			SkillTree.RegisterSkillList( _CoverSkillList );
		}	
		
		
		public virtual void OnSkillActivated( SkillDataHandlerBase activtedSkillData )
		{
			// Recomputes before raising the event so listeners read properties that already
			// include the new skill.
			UpdateLevelBasedValues();
			
			if ( _OnSkillActivatedEvent != null )
			{
				_OnSkillActivatedEvent( activtedSkillData );
			}
		}
		
		/// <summary>
		/// Empty in the base class; overrides supply any elite-status behaviour.
		/// </summary>
		public virtual void OnUnlockedEliteStatus()
		{
		}
		
		#endregion
		
		#region number of created covers
		
		public int GetCreatedCoversCount()
		{
			// Saved per cover type; defaults to 0 when nothing has been saved.
			return GameSaveController.Get().GetInt( GetCreatedCoversCountSaveKey(), 0 );
		}
		
		
		public int CalcFreeCoverCapacity()
		{
			// Capacity minus created covers, floored at 0: capacity 5 with 3 created gives 2, with
			// 7 created gives 0.
			return Mathf.Max( 0, GetCurrentPlayerCreatedCoversCapacity() - GetCreatedCoversCount() );
		}


        public int CalcFreeNotCreatedCoverCapacity()
        {
			// Also subtracts covers of this type now being created in the institute: 2 free with 1
			// in progress gives 1.
			return Mathf.Max(0, CalcFreeCoverCapacity() - GameData.Get().CoverBuildingDataHandler.CalculateCurrentlyCreatedCoversCount(GameDataTypeID));
        }


		public int GetCurrentPlayerCreatedCoversCapacity()
		{
			// Goes through CurrentPlayerCoverProperties, so it logs an error and returns 0 while
			// the cover is not created.
			return CurrentPlayerCoverProperties._CoverCapacity;
		}
		
		
		public void OnCoverUsed()
		{
			ChangeCreatedCoversCount( -1 );
		}
		
		/// <summary>
		/// Clamps at 0, so a count of 0 with delta -1 stays 0; when the count does not change,
		/// nothing is saved and no event fires.
		/// </summary>
		public void ChangeCreatedCoversCount( int delta )
		{
			int oldCount = GetCreatedCoversCount();
			int newCount = Mathf.Max( 0, oldCount + delta );
			
			if ( oldCount != newCount )
			{
				GameSaveController.Get().SetInt( GetCreatedCoversCountSaveKey(), newCount );
				
				if ( _OnCreatedCoversCountChanged != null )
				{
					// The per-cover delegate runs first, then the institute-wide one, which sees
					// changes from every cover type.
					_OnCreatedCoversCountChanged( this, newCount, oldCount );
				}
				
				CoverDataHandlerBase.OnCreatedCoversCountChangedDelegate coverCountDelegate = GameData.Get().CoverBuildingDataHandler._OnCreatedCoversCountChanged;
				
				if ( coverCountDelegate != null )
				{
					coverCountDelegate( this, newCount, oldCount );
				}
			}
		}
		
		public string GetCreatedCoversCountSaveKey()
		{
			return _CreatedCoversCountSaveKeyBase.Format_( GameDataTypeID );
		}
		
		#endregion

        
        /// <summary>
        /// Yields health, armor, capacity and skill rows, each with previous, current and max-level
        /// base values for the given level.
        /// </summary>
        public IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties(int level)
        {
            UI.BuildingUpgradeUnlockIndicatorsConfiguration configuration = UI.BuildingUpgradeUnlockIndicatorsConfiguration.Get();

            BuildingUpgradeGUIProperty upgradeProperty = new BuildingUpgradeGUIProperty();

            CoverProperties currentProperties = CalculateCoverProperties(level);
            CoverProperties maxProperties = CalculateCoverProperties(MaxLevel);
            
            CoverProperties previousProperties;
            
            // At level 1 or below the previous values come from a fresh CoverProperties, so they
            // are all zero.
            if (level > 1)
            {
                previousProperties = CalculateCoverProperties(level - 1);
            }
            else
            {
                previousProperties = new CoverProperties();
            }
            
            upgradeProperty._Configuration = configuration._HealthUpgradeConfig;
            upgradeProperty._PreviousLevelBaseValue = previousProperties._MaxHealth;
            upgradeProperty._CurrentLevelBaseValue = currentProperties._MaxHealth;
            upgradeProperty._MaxLevelBaseValue = maxProperties._MaxHealth;
            yield return upgradeProperty;


            upgradeProperty._Configuration = configuration._ArmorUpgradeConfig;
            upgradeProperty._PreviousLevelBaseValue = previousProperties._Armor;
            upgradeProperty._CurrentLevelBaseValue = currentProperties._Armor;
            upgradeProperty._MaxLevelBaseValue = maxProperties._Armor;
            yield return upgradeProperty;

            upgradeProperty._Configuration = configuration._CoverCapacityUpgradeConfig;
            //COVERTYPE
            upgradeProperty._Configuration._Icon = CoverTypeSprite;
            upgradeProperty._PreviousLevelBaseValue = previousProperties._CoverCapacity;
            upgradeProperty._CurrentLevelBaseValue = currentProperties._CoverCapacity;
            upgradeProperty._MaxLevelBaseValue = maxProperties._CoverCapacity;
            yield return upgradeProperty;
              
            upgradeProperty._Configuration = configuration._SkillUpgradeConfig;
            // Skills come in pairs, so 3 pairs show as 6; at level 1 this asks for level 0.
            upgradeProperty._PreviousLevelBaseValue = SkillTree.CalculateSkillPairCountForLevel(level - 1) * 2;
            upgradeProperty._CurrentLevelBaseValue = SkillTree.CalculateSkillPairCountForLevel(level) * 2;
            upgradeProperty._MaxLevelBaseValue = SkillTree.CalculateSkillPairCountForLevel(MaxLevel) * 2;
            yield return upgradeProperty;                    
        }
	}
}
