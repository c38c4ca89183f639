/*
 * Tracks one building's level and upgrade timer, saves both through GameSaveController, and
 * charges for upgrades through GamePurchaseManager. Initialize must run first: it loads the saved
 * timer, hooks its reach-zero callback, then applies the saved level. An upgrade request checks
 * CanUpgradeBuildingLevel and then starts a soft- or hard-currency purchase. The purchase
 * callbacks (the Execute methods) start, zero or fast-forward the timer. When the timer reaches
 * zero, UpdateUpgradeTimer raises the level and saves it. Static helpers scan every handler in
 * GameData to enforce a cap on simultaneous upgrades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Our.UI;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// With opt-in serialization, Newtonsoft.Json writes only members marked JsonProperty, so the
	/// level, timer and description fields of this class are not written through it.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class BuildingDataHandlerBase : GameDataHandlerBase, IExperienceSource
	{
		//
		// Data types
		// ----------

		[System.Serializable]
		[TableEditorRowLevelData]
		public class BuildingLevelDataBase
		{
			/// <summary>
			/// CanUpgradeBuildingLevel compares this with PlayerDataHandler.Level using &lt;=, and
			/// it reads the entry for level L+1 when the building is at L.
			/// </summary>
			[JsonProperty]
			[Tooltip( "Required commander level to upgrade a building." )]
			[SerializeField]
			public int _RequiredCommanderLevel = default(int);

			/// <summary>
			/// Used as the timer length by ExecuteUpgradeBuilingLevel and converted to hard
			/// currency by CalcInstantUpgradeHCCost.
			/// </summary>
			[JsonProperty]
			[Time( TimeAttribute.ValueType.Seconds )]
			[Tooltip( "How long it takes to build this level of building. [s]" )]
			[SerializeField]
			public int _BuildTime = default(int);

			// Experience is counted overall all building levels
			[JsonProperty]
			[SerializeField]
			[TableEditor.IncrementedNumberColumn]
			public int _ProvidedExperience = default(int);

			/// <summary>
			/// Charged by UpgradeBuilingLevel and also converted to hard currency as part of the
			/// instant-upgrade price.
			/// </summary>
			[JsonProperty]
			[SerializeField]
			[TableEditor.ExpandColumn]
			public SoftCurrencyPurchaseCostConfiguration _StandardUpgradeCostConfig = new SoftCurrencyPurchaseCostConfiguration();
		}

		/// <summary>
		/// Holds two layouts: an obsolete single slot count with one cost shared by all slots, or a
		/// per-slot cost list. The obsolete layout wins whenever its count is not -1.
		/// </summary>
		[System.Serializable]
		public class PremiumSlotData
		{
			/// <summary>
			/// Sentinel meaning the obsolete count was never set, which switches PremiumSlotData to
			/// the list layout.
			/// </summary>
			public const int _InvalidSlotCount = -1;
			
			[JsonProperty]
			[SerializeField]
			[Tooltip( "How many premium (additional) slots can user purchase." )]
			[UnityEngine.Serialization.FormerlySerializedAs( "_PremiumSlotCount" )]
			protected int _PremiumSlotCountObsolete = _InvalidSlotCount;

			[JsonProperty]
			[SerializeField]
			[Tooltip( "Cost for purchasing single premium (additional) slot." )]
			[UnityEngine.Serialization.FormerlySerializedAs( "_UnlockPremiumSlotCostHCConfig" )]
			protected HardCurrencyPurchaseCostConfiguration _UnlockPremiumSlotCostHCConfigObsolete = new HardCurrencyPurchaseCostConfiguration();

			// Cost for unlocking each premium upgrade spot. The list is indexed by index of the upgrade spot.
			[JsonProperty]
			[SerializeField]
			public List<int> _PremiumSlotCostsHC = new List<int>();

			public int PremiumSlotCount
			{
				get
				{
					// For example, an obsolete count of 3 gives 3 slots whatever the list holds,
					// while a count of -1 with the list [10, 20] gives 2.
					return IsUsingObsoleteData ? _PremiumSlotCountObsolete : _PremiumSlotCostsHC.Count;
				}
			}

			private bool IsUsingObsoleteData
			{
				get
				{
					return _PremiumSlotCountObsolete != _InvalidSlotCount;
				}
			}

			public int GetPremiumSlotCostHC( int slotIndex )
			{
				// In the obsolete layout every index gets the same cost and slotIndex is ignored.
				// Otherwise slotIndex must lie in 0..Count-1, or the List indexer throws
				// ArgumentOutOfRangeException.
				return IsUsingObsoleteData ? _UnlockPremiumSlotCostHCConfigObsolete._HardCurrencyCost : _PremiumSlotCostsHC[slotIndex];
			}
		}

		[System.Serializable]
		public class HardCurrencyPurchaseCostConfiguration
		{
			[JsonProperty]
			[SerializeField]
			[Tooltip( "Hard Currency cost for a purchase." )]
			public int _HardCurrencyCost = default( int );

			/// <summary>
			/// Leaves the cost at zero.
			/// </summary>
			public HardCurrencyPurchaseCostConfiguration()
			{
			}

			public HardCurrencyPurchaseCostConfiguration( int hcCost )
			{
				_HardCurrencyCost = hcCost;
			}
		}

		[System.Serializable]
		public class SoftCurrencyPurchaseCostConfiguration
		{
			[JsonProperty]
			[SerializeField]
			[TableEditor.ExpandColumn]
			[Tooltip( "Soft Currency cost for a purchase." )]
			public SoftCurrency _SoftCurrencyCost = default( SoftCurrency );

			public SoftCurrencyPurchaseCostConfiguration()
			{
			}

			public SoftCurrencyPurchaseCostConfiguration( SoftCurrency scCost )
			{
				_SoftCurrencyCost = scCost;
			}
		}

		//
		// Constants
		// ---------

		private const string TAG = "BuildingDataHandlerBase: ";

		/// <summary>
		/// Level 0 marks a building that is not built. Built levels start at _MinBuildingLevel.
		/// </summary>
		public const int BUILDING_NOT_BUILT_LEVEL = 0;

		// Building level must be in <_MinBuildingLevel; MaxBuildingLevel> interval
		public const int _MinBuildingLevel = 1;

		/// <summary>
		/// Raised from the BuildingLevel setter with the new level before the old one.
		/// </summary>
		public delegate void OnBuildingLevelChangedDelegate( string buildingName, int newBuildingLevel, int oldBuildingLevel );
		public OnBuildingLevelChangedDelegate _OnBuildingLevelChanged = null;

		/// <summary>
		/// Raised with the timer's remaining seconds right after a standard or instant upgrade
		/// starts its timer.
		/// </summary>
		public delegate void OnBuildingUpgradingDelegate( float remainingSeconds );
		public OnBuildingUpgradingDelegate _OnBuildingUpgrading = null;
		/// <summary>
		/// Raised only by ExecuteInstantUpgradeBuilingLevel, after _OnBuildingUpgrading.
		/// </summary>
		public Action OnInstantUpgradeByHC = null;

		//
		// Member data
		// -----------

		// The current building level.
		private int _BuildingLevel = BUILDING_NOT_BUILT_LEVEL;
		public int BuildingLevel
		{
			get { return _BuildingLevel; }

			// Does nothing when the value is unchanged. On a change, it refreshes the experience
			// source, level-based values and the derived hook before outside listeners see the new
			// level.
			private set
			{
				if( value != _BuildingLevel )
				{
					int oldBuildingLevel = _BuildingLevel;
					_BuildingLevel = value;

					this.ExperienceSourceChanged();
					this.UpdateLevelBasedValues();
					this.OnBuildingLevelChanged();

					if( _OnBuildingLevelChanged != null )
					{
						_OnBuildingLevelChanged( this.BuildingName, _BuildingLevel, oldBuildingLevel );
					}
				}
			}

		}

		// Upgrading timer
		private GameDataTimer _UpgradingTimer = new GameDataTimer();

		//
		// Member data -- Exposed
		// ------------------------

		[SerializeField]
		private LocalisedString _BuildingInfoDescription = new LocalisedString();

		//
		// Construct / Destruct
		// ------------------

		protected BuildingDataHandlerBase()
		{
		}

		//
		// Accessors -- IExperienceSource
		// ------------------------------

		OnExperienceSourceChangedDelegate IExperienceSource.OnExperienceSourceChanged { get; set; }

		/// <summary>
		/// Sums _ProvidedExperience over levels 1..BuildingLevel, so level 3 with per-level values
		/// 10, 20 and 30 gives 60, and an unbuilt building gives 0.
		/// </summary>
		int IExperienceSource.CalcCurrentExperience()
		{
			int exp = 0;
			for( int level = 1; level <= this.BuildingLevel; level++ )
			{
				exp += this.GetBuildingLevelDataBase( level )._ProvidedExperience;
			}

			return exp;
		}

		//
		// Methods -- Exposed
		// ------------------

		public string BuildingInfoDescription
		{
			// Relies on a conversion from LocalisedString to string.
			get { return _BuildingInfoDescription; }
		}

		public BuildingLevelDataBase GetBuildingFirstLevelDataBase()
		{
			return GetBuildingLevelDataBase( _MinBuildingLevel );
		}

		//
		// Methods
		//

		public override void Initialize()
		{
			base.Initialize();

			InitializeBuildingUpgrading();
			InitializeBuildingLevel();
		}

		//
		// Accessors
		// ---------

		public bool IsBuildingBuilt
		{
			get
			{
				// Built means any level other than 0.
				return BuildingLevel != BUILDING_NOT_BUILT_LEVEL;
			}
		}

		public bool IsBuildingLevelMaximized
		{
			get
			{
				// Uses >= so a level above MaxBuildingLevel, for example a saved level after the
				// maximum was lowered, still counts as maximized.
				return BuildingLevel >= MaxBuildingLevel;
			}

		}

		/// <summary>
		/// The explicit UpdateLevelBasedValues call covers a saved level equal to the current 0,
		/// where the setter returns early and skips its refresh.
		/// </summary>
		private void InitializeBuildingLevel()
		{
			// Refresh building level using a save or default value
			BuildingLevel = GameSaveController.Get().GetInt( BuildingLevelSaveKey, BUILDING_NOT_BUILT_LEVEL );

			//
			// Update the data
			UpdateLevelBasedValues();
		}

		// Method overriden in derived handlers to update their particular level based values.
		protected virtual void UpdateLevelBasedValues()
		{
		}

		//
		// Building level access
		public abstract int MaxBuildingLevel { get; set; }

		/// <summary>
		/// Callers in this class ask for BuildingLevel + 1 only after checking that the building is
		/// not maximized. GetUpgradeGUIProperties passes its level argument straight through.
		/// </summary>
		public abstract BuildingLevelDataBase GetBuildingLevelDataBase( int level );

		// Name of the base type.
		public abstract string BuildingName { get; }

		// Key under which to save the current building level under in the user's save file under.
		// If a derived classes needs to know the building it handles, use a BuildingId to save the
		// information. Using a static string expression often leads to a bug due to name dynamic value
		// conversion mismatch.
		public abstract string BuildingLevelSaveKey { get; }

		// Timer save key is the base class only use.
		protected abstract string BuildingTimerSaveKey { get; }

		//
		// Accessors -- Building upgrade
		//

		public bool IsUpgrading
		{
			get { return _UpgradingTimer.IsRunning; }
		}

		public float RemainingSecondsToUpgrade
		{
			get { return _UpgradingTimer.CalcRemainingSeconds(); }
		}

		public int TimeToUpgradeToNextLevel
		{
			get
			{
				// Returns 0 at the maximum level, so no lookup past MaxBuildingLevel is made.
				return IsBuildingLevelMaximized ? 0 : GetBuildingLevelDataBase( BuildingLevel + 1 )._BuildTime;
			}
		}

		/// <summary>
		/// Counts the handlers in GameData whose timer is running.
		/// </summary>
		public static int CalcRunningUpgradingsCount()
		{
			int upgradings = 0;

			GameData gameData = GameData.Get();
			for( int i = 0; i < gameData.GetBuildingDataHandlersCount(); ++i )
			{
				BuildingDataHandlerBase building = gameData.GetBuildingDataHandler( i );
				if( building.IsUpgrading )
				{
					upgradings++;
				}
			}

			return upgradings;
		}

		/// <summary>
		/// Returns the first upgrading handler in index order, or null if there is none. The loop
		/// condition stops the scan once one is found.
		/// </summary>
		public static BuildingDataHandlerBase FindUpgradingBuilding()
		{
			BuildingDataHandlerBase upgradingBuilding = null;

			GameData gameData = GameData.Get();
			for( int i = 0; upgradingBuilding == null && i < gameData.GetBuildingDataHandlersCount(); ++i )
			{
				BuildingDataHandlerBase building = gameData.GetBuildingDataHandler( i );
				if( building.IsUpgrading )
				{
					upgradingBuilding = building;
				}
			}

			return upgradingBuilding;
		}

		/// <summary>
		/// The loop does not stop on a match, so this returns the last matching handler in index
		/// order, or null.
		/// </summary>
		public static BuildingDataHandlerBase FindBuildingDataHandler( Predicate<BuildingDataHandlerBase> match )
		{
			BuildingDataHandlerBase matchingBuilding = null;

			GameData gameData = GameData.Get();
			for( int i = 0; i < gameData.GetBuildingDataHandlersCount(); ++i )
			{
				BuildingDataHandlerBase building = gameData.GetBuildingDataHandler( i );
				if( match( building ) )
				{
					matchingBuilding = building;
				}
			}

			return matchingBuilding;
		}

		public static bool CanStartBuildingUpgrade()
		{
			int maxUpgradingsCount = GameData.Get().PlayerDataHandler._MaxSimultaneousBuildingUpgradesCount;
			int runningUpgradingsCount = CalcRunningUpgradingsCount();

			// A maximum below 1 means no cap, and a running tutorial bypasses the check. For
			// example, a maximum of 2 with 2 running gives false, while a maximum of 0 gives true.
			return TutorialFlowController.TutorialRunning || maxUpgradingsCount < 1 || runningUpgradingsCount < maxUpgradingsCount;
		}

		/// <summary>
		/// Both out values stay 0 when the method returns false.
		/// </summary>
		public bool GetNextLevelCost( out int coins, out int resources )
		{
			coins = 0;
			resources = 0;

			if( CanUpgradeBuildingLevel() == false )
			{
				return false;
			}

			SoftCurrencyPurchaseCostConfiguration scPurchaseCostConfig = GetBuildingLevelDataBase( BuildingLevel + 1 )._StandardUpgradeCostConfig;
			coins = scPurchaseCostConfig._SoftCurrencyCost._Coins;
			resources = scPurchaseCostConfig._SoftCurrencyCost._Resources;

			return true;
		}

		public bool CanUpgradeBuildingLevelWithCurrSoftCurrency()
		{
			bool canSpend = false;

			if( CanUpgradeBuildingLevel() )
			{
				var levelData = GetBuildingLevelDataBase( BuildingLevel + 1 );

				canSpend = GameData.Get().PlayerDataHandler.CanSpendSoftCurrency( levelData._StandardUpgradeCostConfig._SoftCurrencyCost );
			}

			return canSpend;
		}

		public bool CanUpgradeBuildingLevel()
		{
			// The && short-circuits, so the level+1 data is read only when no upgrade is running
			// and the level is below the maximum.
			return
				IsUpgrading == false && // Check whether we are in the middle of the upgrade process
				IsBuildingLevelMaximized == false && // Check whether the building is not at its maximum lvl.
				GetBuildingLevelDataBase( BuildingLevel + 1 )._RequiredCommanderLevel <= GameData.Get().PlayerDataHandler.Level; // Next upgrade's requirement is met.
		}

		/// <summary>
		/// Three outcomes: nothing happens when the upgrade is not allowed. When the cap is
		/// reached, the first upgrading building is offered an instant finish instead. Otherwise a
		/// soft-currency purchase runs with ExecuteUpgradeBuilingLevel as its callback.
		/// </summary>
		public void UpgradeBuilingLevel()
		{
			if( CanUpgradeBuildingLevel() == false )
			{
				// No need for a warning popup since this method is called only from the code now, not from user upgrade purchase decision.
				// But this method can be later called from UI in such a way that we can CanUpgradeBuildingLevel() == false and invalid attempt
				// to manually start an upgrade should be handled.
			}
			else if( CanStartBuildingUpgrade() == false )
			{
				// Not null here: CanStartBuildingUpgrade is false only when the cap is at least 1
				// and at least that many upgrades are running.
				BuildingDataHandlerBase upgradingBuilding = FindUpgradingBuilding();
				upgradingBuilding.InstantFinishUpgrade();

				// Do not display another dialog here since the '... upgrade finished' message box will pop up
				// above the opened popup windows and make our update accident...
			}
			else
			{
				// Try to purchase the building level upgrade
				var levelData = GetBuildingLevelDataBase( BuildingLevel + 1 );

				GamePurchaseManager.PurchaseForSoftCurrencyConfiguration purchaseConfiguration = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
				// Only the _BadIcon is taken from the instant-upgrade configuration of
				// MilitaryBaseUpgradeBuildingScreen.
				purchaseConfiguration._BadIcon = Our.UI.MilitaryBaseUpgradeBuildingScreen.Get().InstantUpgradePurchaseConfiguration._BadIcon;

				GamePurchaseManager.Get().PurchaseForSoftCurrency( purchaseConfiguration, levelData._StandardUpgradeCostConfig, ExecuteUpgradeBuilingLevel );
			}
		}

		public int CalcInstantUpgradeHCCost()
		{
			int hcCost = 0;

			if( IsBuildingLevelMaximized == false )
			{
				PlayerDataHandler playerData = GameData.Get().PlayerDataHandler;
				BuildingLevelDataBase levelData = GetBuildingLevelDataBase( BuildingLevel + 1 );

				// Each part is rounded separately, so 12.4 for time and 3.6 for currency give 12 +
				// 4 = 16. The total is 0 at the maximum level.
				hcCost += Mathf.RoundToInt( playerData.CalcTimeToHardCurrency( levelData._BuildTime ) );
				hcCost += Mathf.RoundToInt( playerData.CalcSoftCurrencyToHardCurrency( levelData._StandardUpgradeCostConfig._SoftCurrencyCost ) );
			}

			return hcCost;
		}

		public void InstantUpgradeBuilingLevel()
		{
			if( CanUpgradeBuildingLevel() )
			{
				// At the cap, the price covers this upgrade plus an instant finish of another
				// upgrading building. If no building can be finished, nothing is offered.
				if( CanStartBuildingUpgrade() == false )
				{
					BuildingDataHandlerBase buildingToFinish = FindBuildingDataHandler( b => b.IsUpgrading && b.CanInstantFinishUpgrade() );
					if( buildingToFinish != null )
					{
						GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration;

						int hcCost = this.CalcInstantUpgradeHCCost() + buildingToFinish.CalcInstantFinishUpgradeHCCost();
						HardCurrencyPurchaseCostConfiguration cost = new HardCurrencyPurchaseCostConfiguration( hcCost );

						GamePurchaseManager.Get().PurchaseForHardCurrency( purchaseConfig, cost,
							() => this.ExecuteInstantUpgradeAndFinishAnotherBuilding( buildingToFinish ) );
					}
				}
				else
				{
					GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().InstantUpgradePurchaseConfiguration;

					HardCurrencyPurchaseCostConfiguration cost = new HardCurrencyPurchaseCostConfiguration( this.CalcInstantUpgradeHCCost() );
					GamePurchaseManager.Get().PurchaseForHardCurrency( purchaseConfig, cost, ExecuteInstantUpgradeBuilingLevel );
				}
			}
		}

		public int CalcInstantFinishUpgradeHCCost()
		{
			int hcCost = 0;

			if( CanInstantFinishUpgrade() )
			{
				// Prices only the remaining time, and gives 0 unless an upgrade is running with
				// time left.
				hcCost = Mathf.RoundToInt( GameData.Get().PlayerDataHandler.CalcTimeToHardCurrency( this.RemainingSecondsToUpgrade ) );
			}

			return hcCost;
		}

		public bool CanInstantFinishUpgrade()
		{
			return IsUpgrading && RemainingSecondsToUpgrade > 0.0f;
		}

		public void InstantFinishUpgrade()
		{
			if( CanInstantFinishUpgrade() )
			{
				GamePurchaseManager.PurchaseForHardCurrencyConfiguration purchaseConfig = MilitaryBaseUpgradeBuildingScreen.Get().InstantFinishUpgradePurchaseConfiguration;

				HardCurrencyPurchaseCostConfiguration cost = new HardCurrencyPurchaseCostConfiguration( this.CalcInstantFinishUpgradeHCCost() );
				GamePurchaseManager.Get().PurchaseForHardCurrency( purchaseConfig, cost, ExecuteInstantFinishUpgrade );
			}
		}

		/// <summary>
		/// Called from UpdateUpgradeTimer just before the level is incremented.
		/// </summary>
		protected virtual void OnBeforeBuildingUpgrade()
		{
		}

		protected virtual void OnBuildingLevelChanged()
		{
		}

		private void InitializeBuildingUpgrading()
		{
			// The timer must be loaded before anything reads IsUpgrading or
			// RemainingSecondsToUpgrade.
			_UpgradingTimer.Load( GameSaveController.Get(), BuildingTimerSaveKey );
			_UpgradingTimer._OnReachZero += this.OnUpgradeTimerReachZero;
		}

		/// <summary>
		/// Runs as the purchase callback. It re-checks the upgrade conditions, then saves the
		/// started timer at once so it is stored under BuildingTimerSaveKey.
		/// </summary>
		private bool ExecuteUpgradeBuilingLevel()
		{
			bool upgraded = CanUpgradeBuildingLevel();

			if( upgraded )
			{
				BuildingLevelDataBase levelData = GetBuildingLevelDataBase( BuildingLevel + 1 );
				_UpgradingTimer.StartTimer( levelData._BuildTime );
				_UpgradingTimer.Save( GameSaveController.Get(), BuildingTimerSaveKey );

				if( _OnBuildingUpgrading != null )
				{
					_OnBuildingUpgrading( RemainingSecondsToUpgrade );
				}
			}

			return upgraded;
		}

		private bool ExecuteInstantUpgradeBuilingLevel()
		{
			bool upgraded = CanUpgradeBuildingLevel();

			if( upgraded )
			{
				// A zero-length timer is started instead of setting the level here, so the level
				// still changes only in UpdateUpgradeTimer.
				_UpgradingTimer.StartTimer( 0 );
				_UpgradingTimer.Save( GameSaveController.Get(), BuildingTimerSaveKey );

				if( _OnBuildingUpgrading != null )
				{
					_OnBuildingUpgrading( RemainingSecondsToUpgrade );
				}

				// Refreshes timer refresh callback
				if( OnInstantUpgradeByHC != null )
				{
					OnInstantUpgradeByHC();
				}
			}

			return upgraded;
		}

		private bool ExecuteInstantFinishUpgrade()
		{
			bool finished = CanInstantFinishUpgrade();

			if( finished )
			{
				// Only the timer is advanced here. The level change follows through the timer's
				// completion path.
				_UpgradingTimer.FastForwardTimerToNow();
				_UpgradingTimer.Save( GameSaveController.Get(), BuildingTimerSaveKey );
			}

			return finished;
		}

		private bool ExecuteInstantUpgradeAndFinishAnotherBuilding( BuildingDataHandlerBase buildingToFinish )
		{
			bool upgraded = false;

			if( buildingToFinish.CanInstantFinishUpgrade() && CanUpgradeBuildingLevel() )
			{
				// Because of &&, this building's instant upgrade runs only if finishing the other
				// building succeeded. Both preconditions are re-checked when the purchase
				// completes.
				upgraded = buildingToFinish.ExecuteInstantFinishUpgrade() && this.ExecuteInstantUpgradeBuilingLevel();
			}

			return upgraded;
		}

		private void OnUpgradeTimerReachZero( GameDataTimer timer )
		{
			UpdateUpgradeTimer();
		}

		private void UpdateUpgradeTimer()
		{
			// Order matters: the derived hook runs before the increment, the timer is stopped
			// before the setter fires, and the timer state is saved before the new level.
			if( _UpgradingTimer.CanFinishTimedOperation )
			{
				OnBeforeBuildingUpgrade();

				_UpgradingTimer.StopTimer();
				++BuildingLevel;

				_UpgradingTimer.Save( GameSaveController.Get(), BuildingTimerSaveKey );

				// Save the new building level
				GameSaveController.Get().SetInt( BuildingLevelSaveKey, BuildingLevel );
			}
		}

		/// <summary>
		/// The base class returns an empty sequence. Derived handlers supply their own properties.
		/// </summary>
		public virtual IEnumerable<BuildingGUIProperty> GetGUIProperties( int level )
		{
			// Dummy in base class
			return Enumerable.Empty<BuildingGUIProperty>();
		}

		public virtual IEnumerable<BuildingUpgradeGUIProperty> GetUpgradeGUIProperties( int level )
		{
			// Experience gain indicator
			var upgradeProperty = new BuildingUpgradeGUIProperty();

			// Uses the experience of this single level, not the running total from
			// CalcCurrentExperience, and shows it as a gain from 0.
			var experienceGain = GetBuildingLevelDataBase( level )._ProvidedExperience;

			upgradeProperty._Configuration = BuildingUpgradeUnlockIndicatorsConfiguration.Get()._ExperienceGainConfig;
			upgradeProperty._PreviousLevelBaseValue = 0f;
			upgradeProperty._CurrentLevelBaseValue = (float) experienceGain;
			upgradeProperty._MaxLevelBaseValue = (float) experienceGain;

			yield return upgradeProperty;
		}
	}
}
