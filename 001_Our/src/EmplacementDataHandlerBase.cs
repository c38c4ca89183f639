using UnityEngine;
using UnityEngine.Serialization;
using System;
using Newtonsoft.Json;
using Our.TableEditor;

namespace Our
{
    //! Handler class for handling data from EmplacementDataHandlerBase, which acts as a sub-dataset of GameData. Provides access to player's emplacement data,
    //! such as current level, properties, upgrade logic, etc.
    //! 
    //! Independent from GameData itself, in order to be able to be used in editor mode for providing and testing data. 
    //!
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class EmplacementDataHandlerBase : GameDataHandlerBase, IExperienceSource
    {
        private const string TAG = "EmplacementDataHandlerBase: ";

        // ------------------- Constants -------------------
        //
        private const string _CurrentLevelSaveKeyBase = "Emplacement/{0}/Level";
        private const string _UpgradeTimerSaveKeyBase = "Emplacement/{0}/UpgradeTimer";

        public const int _MinEmplacementLevel = 1;
        /// <summary>
        /// Number of PropertyType members, computed once from the enum. It stays correct when
        /// members are added, and it is the size a values list needs for GetPropertyValues to index
        /// by PropertyType.
        /// </summary>
        public static readonly int _PropertyTypesCount = System.Enum.GetValues(typeof(PropertyType)).Length;


        // ------------------- Level Data Holder -------------------
        //
        [TableEditorRowLevelData]
        [System.Serializable]
        public class EmplacementLevelDataBase
        {
            // Required level of workshop building to be able to upgrade an emplacement to this emplacement level.
            [JsonProperty]
            [SerializeField]
            [IncrementedNumberColumn]
            [FormerlySerializedAs("_RequiredArsenalBuildingLevel")]
            public int _RequiredWorkshopBuildingLevel = 0;
            
            // ------------------- Upgrade -------------------
            //
            [JsonProperty]
            [SerializeField]
            [IncrementedNumberColumn]
            public int _UpgradeTime = 0;
            
            [JsonProperty]
            [SerializeField]
            [ExpandColumn]
            public BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration _UpgradeCost = new BuildingDataHandlerBase.SoftCurrencyPurchaseCostConfiguration();

            // Experience received for evolving emplacement to this specific level.
            [SerializeField]
            [IncrementedNumberColumn]
            public int _ProvidedExperience;

            [JsonProperty]
            [SerializeField]
            [IncrementedNumberColumn]
            public int _Health;

            // Command points needed to spawn the emplacement
            [SerializeField]
            [IncrementedNumberColumn]
            [JsonProperty]
            [FormerlySerializedAs("_CommandPoints")]
            public int _CommandPointsCost;
        }
        
        [System.Serializable]
        public class EmplacementPropertyModifiersBase
        {
        
            [JsonProperty]
            [SerializeField]
            public GameDataPropertyModifier _HealthModifier = new GameDataPropertyModifier();

            public virtual void Combine(EmplacementPropertyModifiersBase otherPropertiesModifiersBase)
            {
                this._HealthModifier.Combine(otherPropertiesModifiersBase._HealthModifier);
            }


            public virtual void ModifyEmplacementProperties(EmplacementPropertiesBase properties)
            {
                properties._Health = this._HealthModifier.ModifyValue(properties._Health);
            }
        }
        
        public delegate void OnEmplacementLevelChangedDelegate(int newLevel, int oldLevel);

        public OnEmplacementLevelChangedDelegate _OnEmplacementLevelChanged;

        public delegate void OnEmplacementStartedUpgradeDelegate();

        public OnEmplacementStartedUpgradeDelegate _OnEmplacementStartedUpgrade;


        // ------------------- Members -------------------
        //
        [SerializeField]
        private GameObject _SpawnPrefab;

        [SerializeField]
        [FormerlySerializedAs("_PowerGeneratorUIIcon")]
        [FormerlySerializedAs("_TurretSprite")]
        protected Sprite _Icon;

        [SerializeField]
        private Sprite _BigImage;

        [SerializeField]
        private bool _IsAvailableInWorkshopBuilding = true;

        protected int _CurrentLevel;
        private GameDataTimer _UpgradeTimer = new GameDataTimer();

        protected int _LevelModifier;

        // ------------------- Properties -------------------
        //
        //! Name of the emplacement, will be used in UI
        //
        public abstract string EmplacementName { get; }


        // Description that will be used in UI
        //
        public abstract string EmplacementDescription { get; }


        // Max attainable emplacement level. 
        //
        public abstract int MaxEmplacementLevel { get;  }


        //! Retrieve level data of specified level. Level data passed should be in the range of [1, maxLevel]
        //
        public abstract EmplacementLevelDataBase GetEmplacementLevelData( int level );


        public abstract EmplacementPropertiesBase GetEmplacementProperties(int level);


        public abstract EmplacementPropertiesBase PlayersEmplacementProperties { get; protected set; }
        

        //! Creates an empty instance of emplacement properties of specified type.
        //
        protected abstract EmplacementPropertiesBase CreateEmplacementPropertiesInstance();

        protected abstract EmplacementPropertyModifiersBase CreateEmplacementPropertyModifiersInstance();


        //! Applies modifier to damage property
        //
        protected abstract void ModifyDamageProperty( EmplacementPropertiesBase emplacementProperties, float damageModifier );


        // IExperienceSource Interface
        //
        OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged{get; set; }


        //! Calculates current experience of this instance
        //
        int IExperienceSource.CalcCurrentExperience()
        {
            // Experience accumulates over every reached level, so level 3 yields the sum of levels
            // 1, 2 and 3. At level 0 the loop never runs and the result is 0.
            int experiencePoints = 0;

            // Uses CurrentLevel, which includes LevelModifier, so a modified level also changes
            // the reported experience.
            for( int level = 1; level <= CurrentLevel; level++ )
            {
                experiencePoints += GetEmplacementLevelData( level )._ProvidedExperience;
            }

            return experiencePoints;
        }


        public GameObject SpawnPrefab
        {
            get{ return _SpawnPrefab; }
        }


        public Sprite Icon { get{ return _Icon; } }


        public Sprite BigImage { get{ return _BigImage; } }


        public bool IsAvailableInWorkshopBuilding
        {
            get{ return _IsAvailableInWorkshopBuilding; }
        }


        public int GetCurrentWorkshopBuildingLevel()
        {
            // Always reads the workshop level through the global GameData, so this works only once
            // GameData is set up.
            return GameData.Get().WorkshopBuildingDataHandler.BuildingLevel;
        }


        // ------------------- Initialization -------------------
        //
        public override void Initialize()
        {
            base.Initialize();
            // Validation runs before the level is loaded, so misconfigured first-level data is
            // reported even for emplacements that were never built.
            CheckDataValues();

            Initialize_Level();
            // Properties are computed only after Initialize_Level has loaded the saved level,
            // because they depend on CurrentLevel.
            UpdateLevelBasedValues();
        }

        protected void UpdateLevelBasedValues()
        {
            UpdateLevelBasedValues_Properties();
        }
      

        // Get level of this emplacement
        //
        public int CurrentLevel
        {
            get
            {
                // The effective level is the saved level plus LevelModifier. Only _CurrentLevel is
                // written to the save, so the modifier never persists.
                return _CurrentLevel + LevelModifier;
            }

            private set
            {
                _CurrentLevel = value;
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
                // Changing the modifier recomputes PlayersEmplacementProperties immediately, so
                // the cached stats always match the effective level.
                UpdateLevelBasedValues();
            }
        }


        // Returns whether emplacement has been created on a battleground (Level >= 1)
        //
        public bool IsEmplacementCreated
        {
            get
            {
                // Level 0 means the emplacement does not exist yet. The saved level defaults to 0
                // when no key is stored.
                return CurrentLevel >= _MinEmplacementLevel;
            }
        }


        // Returns whether current level is at the maximum level allowed to be achieved.
        public bool IsAtMaxLevel
        {
            get
            {
                return CurrentLevel >= MaxEmplacementLevel;
            }
        }


        // Gets the emplacement's upgrade timer for reading remaining time. 
        //
        public IRemainingTime UpgradeTimer
        {
            get
            {
                return _UpgradeTimer;
            }
        }


        // ------------------- Level Overview -------------------
        //
        //! Convenience function for getting data for the first level.
        //
        public EmplacementLevelDataBase GetFirstLevelEmplacementData()
        {
            return GetEmplacementLevelData( 1 );
        }


        //! Convenience function for getting data for the current level.
        //
        public EmplacementLevelDataBase GetCurrentLevelEmplacementData()
        {
            return GetEmplacementLevelData( CurrentLevel );
        }


        // Convenience function for getting data for the next level.
        //
        public EmplacementLevelDataBase GetNextLevelEmplacementData()
        {
            // At max level this asks for MaxEmplacementLevel + 1, so callers check IsAtMaxLevel
            // before calling it.
            return GetEmplacementLevelData( CurrentLevel + 1 );
        }


        // ------------------- Upgrade -------------------
        //
        //! Return whether emplacement has upgrade timer running and is considered upgrading.
        //
        public bool IsUpgrading()
        {
            return _UpgradeTimer.IsTimerRunning();
        }


        // Returns whether emplacement can be upgraded, which means that it is not being upgraded at this moment,
        // is not at the max level allowed and the workshop building has reached the required level.
        //
        // Does NOT check whether player has enough resources!
        //
        public bool CanUpgrade()
        {
            if( IsUpgrading() ) return false;    // Already upgrading.

            if( IsAtMaxLevel ) return false;

            // IsAtMaxLevel is checked first, so next-level data is only requested for a level that
            // exists.
            if( GetNextLevelEmplacementData()._RequiredWorkshopBuildingLevel > GetCurrentWorkshopBuildingLevel() ) return false;

            return true;
        }


        // Returns whether emplacement can be upgraded now, which means that:
        // - Emplacement is not being upgraded at this moment
        // - Emplacement has not reached maximum level
        // - Another emplacement is not being upgraded at this moment
        // - Workshop building has to reach required level
        //
        public bool CanUpgradeNow()
        {
            if( CanUpgrade() == false ) return false;

            // Only one emplacement may upgrade at a time across the workshop, which is why this
            // check is separate from CanUpgrade.
            if( GameData.Get().WorkshopBuildingDataHandler.IsEmplacementUpgrading() ) return false;

            return true;
        }


        public bool Upgrade()
        {
            if( CanUpgradeNow() == false ) return false;
            
            // Returning true means only that the purchase was started. The timer starts in
            // ExecuteUpgrade, and only if the purchase callback runs.
            GamePurchaseManager.Get().PurchaseForSoftCurrency(
                GameData.Get().WorkshopBuildingDataHandler._UpgradeEmplacementPurchaseConfig,
                GetNextLevelEmplacementData()._UpgradeCost, 
                ExecuteUpgrade );

            return true;
        }


        private void CheckDataValues()
        {
            EmplacementLevelDataBase firstLevelData = GetEmplacementLevelData( 1 );

            if( IsAvailableInWorkshopBuilding )
            {
                // Level 1 is reached by upgrading from 0, so any cost or time set on it would be
                // charged for the initial build.
                if( ( firstLevelData._UpgradeCost._SoftCurrencyCost._Coins > 0 ) || ( firstLevelData._UpgradeCost._SoftCurrencyCost._Resources > 0 ) || ( firstLevelData._UpgradeTime > 0 ))
                {
                    Debug.LogError( "Level " + _MinEmplacementLevel + " upgrade cost for " + GameDataTypeID + " emplacement is set to non-zero value! First level emplacement upgrades are automatic and free by design." );
                }
            }
        }


        // this is a bool, so delayed transactions with backends may result in some different execution story
        private bool ExecuteUpgrade()
        {
            // Conditions are checked again because they may have changed between the purchase
            // request and its completion.
            bool result = CanUpgradeNow();

            if( result )
            {
                // CurrentLevel + 1 is the level being upgraded to, and its _UpgradeTime is the
                // duration. The timer state is saved right away so a restart resumes it.
                _UpgradeTimer.StartTimer( GetEmplacementLevelData( CurrentLevel + 1 )._UpgradeTime );
                _UpgradeTimer.Save( GameSaveController.Get(), GetUpgradeTimerSaveKey() );

                if( _OnEmplacementStartedUpgrade != null )
                {
                    _OnEmplacementStartedUpgrade();
                }
            }

            return result;
        }


        // Returns whether emplacement can finish upgrade instantly, which means that it has to be upgrading
        // and the timer still has to have time remaining.
        //
        // Does NOT check whether player has enough enough hard currency!
        //
        public bool CanInstantFinishUpgrade()
        {
            if( IsUpgrading() == false ) return false;

            // A running timer with no time left is waiting to complete, so there is nothing to pay
            // for.
            if( _UpgradeTimer.CalcRemainingSeconds() <= 0 ) return false;
            
            return true;
        }


        // Calculate the cost of finishing upgrade instantly using hard currency.
        //
        // Returns zero when upgrading is not active or no time remains.
        //
        public int CalcInstantFinishUpgradeCostHC()
        {
            int hardCurrencyCost = 0;
            if( CanInstantFinishUpgrade() )
            {
                // The price is based on the remaining seconds at the moment of this call, so it
                // drops as the timer runs.
                hardCurrencyCost = GameData.Get().PlayerDataHandler.CalcTimeToHardCurrency( _UpgradeTimer.CalcRemainingSeconds() );
            }

            return hardCurrencyCost;
        }


        public void ForceInstantUpgrade()
        {
            // This skips payment and the timer, but it keeps the level and workshop requirements.
            // It does not check whether another emplacement is upgrading.
            if( CanUpgrade() == false ) return;

            IncreaseEmplacementLevel();
        }


        // Finishes upgrade instantly, if the player has enough hard currency.
        //
        public void InstantFinishUpgrade()
        {
            if( CanInstantFinishUpgrade() == false ) return;

            GamePurchaseManager.Get().PurchaseForHardCurrency(
                GameData.Get().WorkshopBuildingDataHandler._InstantEmplacementUpgradePurchaseConfig,
                new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration( CalcInstantFinishUpgradeCostHC() ),
                ExecuteInstantFinishUpgrade );
        }


        // this is a bool, so delayed transactions with backends may result in some different execution story
        private bool ExecuteInstantFinishUpgrade()
        {
            bool instantFinishUpgradeCurrentlyAllowed = CanInstantFinishUpgrade();
            if( instantFinishUpgradeCurrentlyAllowed )
            {
                // This does not raise the level directly. Fast-forwarding the timer lets it reach
                // zero, and OnUpgradeTimerFinished then applies the level increase.
                _UpgradeTimer.FastForwardTimerToNow();
                _UpgradeTimer.Save( GameSaveController.Get(), GetUpgradeTimerSaveKey() );
            }

            return instantFinishUpgradeCurrentlyAllowed;
        }


        // ------------------- Locking -------------------
        //

        // Returns whether this emplacement is currently locked - meaning that the player does not yet own this emplacement
        // and does not have it available for purchase.
        //
        public bool IsLocked()
        {
            // Only an unbuilt emplacement (level 0) can be locked. Once built, it is never locked,
            // whatever the workshop level.
            return ( CurrentLevel == 0 && GetEmplacementLevelData( 1 )._RequiredWorkshopBuildingLevel > GetCurrentWorkshopBuildingLevel() );
        }


        // Returns what workshop building level is required to unlock this emplacement.
        //
        public int GetUnlockLevel()
        {
            // At max level there is no next level, so the current level's requirement is returned
            // instead.
            return ( IsAtMaxLevel == false ) ? GetNextLevelEmplacementData()._RequiredWorkshopBuildingLevel : GetCurrentLevelEmplacementData()._RequiredWorkshopBuildingLevel;
        }


        // ------------------- Loading and Saving Data -------------------
        //
        protected void Initialize_Level()
        {
            // A missing key yields 0, meaning not built. This assigns the raw saved level, and
            // LevelModifier is added separately on read.
            CurrentLevel = GameSaveController.Get().GetInt( GetCurrentLevelSaveKey(), 0 );

            _UpgradeTimer.Load( GameSaveController.Get(), GetUpgradeTimerSaveKey() );
            // The subscription happens after loading, so a timer that expired while the game was
            // closed can still finish through this handler.
            _UpgradeTimer._OnReachZero += OnUpgradeTimerFinished;
        }


        private void OnUpgradeTimerFinished( GameDataTimer timer )
        {
            // The timer is stopped and saved before the level changes, so it cannot finish the
            // same upgrade twice.
            if( _UpgradeTimer.CanFinishTimedOperation )
            {
                // Mark timer as finished for the next Tick.
                _UpgradeTimer.StopTimer();
                _UpgradeTimer.Save( GameSaveController.Get(), GetUpgradeTimerSaveKey() );

                IncreaseEmplacementLevel();
            }
        }


        // Raises the level to the given one (never lowers it), for emplacements whose level follows
        // the player level instead of workshop upgrades.
        public void IncreaseEmplacementLevel( int level )
        {
            while( CurrentLevel < level && !IsAtMaxLevel )
            {
                IncreaseEmplacementLevel();
            }
        }


        private void IncreaseEmplacementLevel()
        {
            // This guard matters for the timer path, which does not check the max level itself.
            if( IsAtMaxLevel )
            {
                Debug.LogWarning( "EmplacementDataHandlerBase: Can't upgrade emplacement, already at maximum level." );
                return;
            }

            int oldLevel = CurrentLevel;
            int newLevel = CurrentLevel + 1;
            // Increments the raw field only, so LevelModifier is never stored in the saved level.
            CurrentLevel = _CurrentLevel + 1;
          
            GameSaveController.Get().SetInt( GetCurrentLevelSaveKey(), _CurrentLevel );
                
            UpdateLevelBasedValues();

            // Notifies experience listeners, because CalcCurrentExperience depends on the level.
            this.ExperienceSourceChanged();

            if( _OnEmplacementLevelChanged != null )
            {
                _OnEmplacementLevelChanged( newLevel, oldLevel );
            }
        }
        

        public string GetCurrentLevelSaveKey()
        {
            // The key is unique per GameDataTypeID, for example "Emplacement/{id}/Level". Changing
            // the format would orphan existing saves.
            return _CurrentLevelSaveKeyBase.Format_( GameDataTypeID );
        }


        private string GetUpgradeTimerSaveKey()
        {
            return _UpgradeTimerSaveKeyBase.Format_( GameDataTypeID );
        }


        public EmplacementPropertiesBase CalcPropertiesForLevel(int level)
        {
            EmplacementPropertiesBase emplacementProperties = CreateEmplacementPropertiesInstance();
            // _Level keeps the requested value, even 0, while the data lookup below is clamped to
            // level 1. So an unbuilt emplacement shows level-1 stats.
            emplacementProperties._Level = level;

            level = Mathf.Max( level, 1 );
            EmplacementLevelDataBase emplacementLevelData = GetEmplacementLevelData(level);

            UpdateEmplacementProperties(emplacementLevelData, emplacementProperties);

            //could be in another function, however we have to instance it to modify it.
            EmplacementPropertyModifiersBase emplacementPropertyModifiersBase = CreateEmplacementPropertyModifiersInstance();
            
            // Subclasses add their modifiers into this fresh instance. Its health is applied after
            // the base level values are copied in.
            CombineEmplacementPropertiesModifiers(emplacementPropertyModifiersBase);
            emplacementPropertyModifiersBase.ModifyEmplacementProperties( emplacementProperties );


            WorkshopBuildingDataHandler workshopBuildingDataHandler = GameData.Get().WorkshopBuildingDataHandler;
            if (workshopBuildingDataHandler.IsBuildingBuilt)
            {
                // The bonus is a fraction, so a 0.25 bonus scales damage by 1.25. The bonus
                // applies only once the workshop is built, and after the other modifiers.
                ModifyDamageProperty(emplacementProperties, 1.0f + workshopBuildingDataHandler.CurrentPlayerProperties._EmplacementDamageBonus);
            }

            return emplacementProperties;
        }

        public EmplacementPropertiesBase CalcPropertiesForFirstLevel()
        {
            return CalcPropertiesForLevel(1);
        }


        public EmplacementPropertiesBase CalcPropertiesForNextLevel()
        {
            // At max level this requests a level past the maximum. The result then depends on how
            // GetEmplacementLevelData handles that.
            return CalcPropertiesForLevel(CurrentLevel + 1);
        }


        public EmplacementPropertiesBase CalcPropertiesForLastLevel()
        {
            return CalcPropertiesForLevel(MaxEmplacementLevel);
        }


        public void OnWorkshopPropertiesUpdated()
        {
            // Recomputes the stats so that a changed workshop damage bonus shows up in
            // PlayersEmplacementProperties.
            UpdateLevelBasedValues();
        }


        protected void UpdateLevelBasedValues_Properties()
        {
            PlayersEmplacementProperties = CalcPropertiesForLevel( CurrentLevel );
        }


        protected virtual void CombineEmplacementPropertiesModifiers(EmplacementPropertyModifiersBase emplacementPropertyModifiersBase)
        {
            //nothing
        }


        protected virtual void UpdateEmplacementProperties(EmplacementLevelDataBase currentLevelDataBase, EmplacementPropertiesBase propertiesBase)
        {
            //these two are mandatory, so present here for all level types. we can also nest this function and update only our values 
            // if some level types "don't own" properties like health or command point cost.
            propertiesBase._Health = currentLevelDataBase._Health;
            propertiesBase._CommandPointsCost = currentLevelDataBase._CommandPointsCost;
        }


        //Control class for data related to emplacement, which are not added or controlled by an emplacement item, such as upgrades of range etc.
        public class EmplacementPropertiesBase
        {
            public int _Level;

            public int _Health;

            //moved here from EmplacementLevelDataBase so we see the cost of the placed emplacement even after we removed the item with it's cost
            //This is exceptionally get from levels, because it must be decreased in-game is buff similarly to other stats.
            public int _CommandPointsCost;

            // How many of the emplacement the defense may hold; 0 when only command points limit it.
            public int _Count;


            public virtual void GetPropertyValues(System.Collections.Generic.List<float> values)
            {
                // The list must already hold at least _PropertyTypesCount entries. Values are
                // written by index, not added.
                values[(int)PropertyType.Health] = _Health;
                values[(int)PropertyType.CommandPoints] = _CommandPointsCost;
            }
        }


        public enum PropertyType
        {
            Health,
            Damage,
            Range,
            Power,
            CommandPoints,
            ProjectileTravelSpeed,
            DamageTickDuration,
            Duration,
            SpeedModificator,
            RetargetingIntervalSeconds,
            SplashDamageCoefficient,
        }

    }

}
