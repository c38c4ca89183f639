using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Our.UI;

namespace Our
{
	/// <summary>
	/// The hospital: injured soldiers are healed in its beds, one soldier a bed, each for the
	/// soldier's heal time after its heal cost is paid. The beds are the level's healing capacity
	/// plus bought premium beds. Hard currency or an ad finishes or shortens the healing; the
	/// healing boost (an ad) shortens it for a while. Its level adds a troop health bonus.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class HospitalBuildingDataHandler : BuildingDataHandlerBase, SlotsDataHandler.IGameDataWithSlots
	{
		const string TAG = "HospitalBuildingDataHandler: ";

		const string _BuildingLevelSaveKey = "Hospital/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Hospital/UpgradeTimer";
		const string _BedSoldierSaveKeyBase = "Hospital/Beds/{0}/Soldier";
		const string _BedTimerSaveKeyBase = "Hospital/Beds/{0}/Timer";
		const string _BedDurationSaveKeyBase = "Hospital/Beds/{0}/Duration";
		const string _HealingBoostSaveKey = "Hospital/HealingBoost";
		const string _PremiumSlotsSaveKey = "Hospital/PremiumSlots";

		#region Data storage //------------------------------------------------------------------

		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		[SerializeField, JsonProperty] public UnitCreationBoostData _HealingBoostData = new UnitCreationBoostData();

		[SerializeField, JsonProperty] public PremiumSlotData _PremiumHealingSlotData = new PremiumSlotData();

		[SerializeField] UnitCreationBoostDataHandler _HealingBoost = new UnitCreationBoostDataHandler();

		[SerializeField] SlotsDataHandler _HealingSlotsDataHandler = new SlotsDataHandler();

		// Message box configurations of paying for the healing.
		[SerializeField] GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _HealSoldierPurchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();
		[SerializeField] GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantHealAllPurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();
		[SerializeField] GamePurchaseManager.PurchaseForHardCurrencyConfiguration _ReduceHealingTimePurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		// Icon of the ad messages.
		[SerializeField] Sprite _AdsIcon;

		BuildingLevelData _CurrentHospitalProperties;

		readonly List<Bed> _Beds = new List<Bed>();

		#endregion

		#region Events //------------------------------------------------------------------------

		public delegate void OnSoldierHealingDelegate( int bedIndex, string soldierGameDataTypeID );
		public delegate void OnSoldierStopHealingDelegate( int bedIndex, string soldierGameDataTypeID, bool completed );

		public OnSoldierHealingDelegate _OnSoldierStartHealing;
		public OnSoldierHealingDelegate _OnSoldierFinishedHealing;
		// Raised whenever a bed is emptied: completed when its healing ran out, not completed when
		// the soldier was healed at once instead.
		public OnSoldierStopHealingDelegate _OnSoldierStopHealing;
		public Action OnInstantHealByHC;

		#endregion

		#region Getters/Setters //----------------------------------------------------------

		public override string GameDataTypeID { get { return "HospitalBuilding"; } }

		public override string BuildingName { get { return Localisation.Get().GetString( "HOSPITAL_BUILDING_NAME" ); } }

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }

		int SlotsDataHandler.IGameDataWithSlots.MaxLevel { get { return MaxBuildingLevel; } }

		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Levels are 1-based: level 1 reads index 0.
			return _BuildingLevelData[ level - 1 ];
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}

		public int GetNumberOfSlotsForLevel( int level )
		{
			return GetBuildingLevelData( level )._HealingCapacity;
		}

		/// <summary>
		/// The current level's data; null while the hospital is not built.
		/// </summary>
		public BuildingLevelData CurrentHospitalProperties { get { return _CurrentHospitalProperties; } }

		public UnitCreationBoostDataHandler HealingBoost { get { return _HealingBoost; } }

		public SlotsDataHandler HealingSlotsDataHandler { get { return _HealingSlotsDataHandler; } }

		/// <summary>
		/// Number of beds: the level's capacity plus bought premium beds.
		/// </summary>
		public int CurrentHealCapacity { get { return _HealingSlotsDataHandler.GetCurrentSlotsCount(); } }

		#endregion

		#region Initialization //----------------------------------------------------------

		public override void Initialize()
		{
			base.Initialize();

			_HealingSlotsDataHandler.Initialize( this, _PremiumHealingSlotData, _PremiumSlotsSaveKey );

			_HealingBoost.Initialize( _HealingBoostData, _HealingBoostSaveKey );
			_HealingBoost._OnBoostActivated += OnHealingBoostActivated;

			Initialize_Beds();
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			_CurrentHospitalProperties = IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel ) : null;

			// The troop health bonus is part of every soldier's properties.
			GameData gameData = GameData.Get();
			for( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
			{
				gameData.GetSoldierDataHandler( i ).OnHospitalPropertiesUpdated();
			}
		}

		private void Initialize_Beds()
		{
			_Beds.Clear();

			// Enough beds for the highest level and every premium bed.
			int maxBeds = _PremiumHealingSlotData.PremiumSlotCount;
			for( int level = 1; level <= MaxBuildingLevel; ++level )
			{
				maxBeds = Mathf.Max( maxBeds, GetNumberOfSlotsForLevel( level ) + _PremiumHealingSlotData.PremiumSlotCount );
			}

			for( int bedIndex = 0; bedIndex < maxBeds; ++bedIndex )
			{
				var bed = new Bed();
				int index = bedIndex;

				bed._SoldierGameDataTypeID = GameSaveController.Get().GetString( _BedSoldierSaveKeyBase.Format_( index ), string.Empty );
				bed._ReferenceDuration = GameSaveController.Get().GetInt( _BedDurationSaveKeyBase.Format_( index ), 0 );
				bed._Timer.Load( GameSaveController.Get(), _BedTimerSaveKeyBase.Format_( index ) );
				bed._Timer._OnReachZero += timer => OnBedTimerReachZero( index );

				_Beds.Add( bed );
			}
		}

		#endregion

		#region Beds //----------------------------------------------------------

		public bool IsBedOccupied( int bedIndex )
		{
			return bedIndex >= 0 && bedIndex < _Beds.Count && _Beds[ bedIndex ].IsOccupied;
		}

		/// <summary>
		/// -1 when every bed is taken.
		/// </summary>
		public int GetFirstFreeBedIndex()
		{
			for( int bedIndex = 0; bedIndex < CurrentHealCapacity && bedIndex < _Beds.Count; ++bedIndex )
			{
				if( _Beds[ bedIndex ].IsOccupied == false )
				{
					return bedIndex;
				}
			}

			return -1;
		}

		public bool IsAvailableBedForSoldier()
		{
			return GetFirstFreeBedIndex() >= 0;
		}

		public bool IsHealingSoldiers()
		{
			return _Beds.Exists( b => b.IsOccupied );
		}

		/// <summary>
		/// Soldiers lying in the beds.
		/// </summary>
		public int CalcHealedSoldiersCount()
		{
			return _Beds.FindAll( b => b.IsOccupied ).Count;
		}

		public int CalcHealedSoldiersOfSoldierGameDataTypeIDCount( string soldierGameDataTypeID )
		{
			return _Beds.FindAll( b => b.IsOccupied && b._SoldierGameDataTypeID == soldierGameDataTypeID ).Count;
		}

		/// <summary>
		/// Injured soldiers of every type that are not in a bed.
		/// </summary>
		public int CalcInjuredNotHealedSoldiersCount()
		{
			int count = 0;

			GameData gameData = GameData.Get();
			for( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
			{
				count += gameData.GetSoldierDataHandler( i ).CalcInjuredNotHealedSoldiersCount();
			}

			return count;
		}

		public float GetRemainingSecondsToHeal( int bedIndex )
		{
			return IsBedOccupied( bedIndex ) ? Mathf.Max( 0f, _Beds[ bedIndex ]._Timer.CalcRemainingSeconds() ) : 0f;
		}

		/// <summary>
		/// The healing time the bed's soldier started with.
		/// </summary>
		public float GetReferenceHealingDuration( int bedIndex )
		{
			return IsBedOccupied( bedIndex ) ? _Beds[ bedIndex ]._ReferenceDuration : 0f;
		}

		/// <summary>
		/// Until the last bed is done.
		/// </summary>
		public float CalcRemainingSecondsToHealAllSoldiers()
		{
			float remaining = 0f;
			for( int bedIndex = 0; bedIndex < _Beds.Count; ++bedIndex )
			{
				remaining = Mathf.Max( remaining, GetRemainingSecondsToHeal( bedIndex ) );
			}

			return remaining;
		}

		/// <summary>
		/// The soldier's heal time, shortened while the healing boost runs.
		/// </summary>
		public int CalcCurrentSoldierHealTime( SoldierDataHandlerBase soldierDataHandler )
		{
			float healTime = soldierDataHandler.CurrentSoldierProperties._HealTime;
			if( _HealingBoost.IsBoostActive() )
			{
				healTime *= _HealingBoost.GetBoostTimeMultiplier();
			}

			return Mathf.RoundToInt( healTime );
		}

		#endregion

		#region Start healing //----------------------------------------------------------

		public bool CanStartHealingSoldier( SoldierDataHandlerBase soldierDataHandler, int bedIndex )
		{
			return IsBuildingBuilt
				&& bedIndex >= 0 && bedIndex < CurrentHealCapacity && bedIndex < _Beds.Count
				&& _Beds[ bedIndex ].IsOccupied == false
				&& soldierDataHandler.IsSoldierCreated
				&& soldierDataHandler.CalcInjuredNotHealedSoldiersCount() > 0;
		}

		public void StartHealingSoldier( string soldierGameDataTypeID )
		{
			StartHealingSoldier( GameData.Get().GetDataHandler<SoldierDataHandlerBase>( soldierGameDataTypeID ) );
		}

		public void StartHealingSoldier( SoldierDataHandlerBase soldierDataHandler )
		{
			StartHealingSoldier( soldierDataHandler, GetFirstFreeBedIndex() );
		}

		/// <summary>
		/// Pays the soldier's heal cost; the healing starts only when the purchase goes through.
		/// </summary>
		public void StartHealingSoldier( SoldierDataHandlerBase soldierDataHandler, int bedIndex )
		{
			if( CanStartHealingSoldier( soldierDataHandler, bedIndex ) == false )
			{
				Debug.LogWarning( TAG + "Cannot start healing " + soldierDataHandler.GameDataTypeID + " in bed " + bedIndex + "." );
				return;
			}

			GamePurchaseManager.Get().PurchaseForSoftCurrency( _HealSoldierPurchaseConfig,
				soldierDataHandler.CurrentSoldierProperties._HealCost,
				() => ExecuteStartHealingSoldier( soldierDataHandler, bedIndex ) );
		}

		private bool ExecuteStartHealingSoldier( SoldierDataHandlerBase soldierDataHandler, int bedIndex )
		{
			// Checked again, as the state may have changed while the purchase was pending.
			bool success = CanStartHealingSoldier( soldierDataHandler, bedIndex );
			if( success )
			{
				Bed bed = _Beds[ bedIndex ];
				bed._SoldierGameDataTypeID = soldierDataHandler.GameDataTypeID;
				bed._ReferenceDuration = CalcCurrentSoldierHealTime( soldierDataHandler );
				bed._Timer.StartTimer( bed._ReferenceDuration );
				SaveBed( bedIndex );

				if( _OnSoldierStartHealing != null )
				{
					_OnSoldierStartHealing( bedIndex, bed._SoldierGameDataTypeID );
				}
			}

			return success;
		}

		#endregion

		#region Finish healing //----------------------------------------------------------

		private void OnBedTimerReachZero( int bedIndex )
		{
			Bed bed = _Beds[ bedIndex ];
			if( bed._Timer.CanFinishTimedOperation && bed.IsOccupied )
			{
				string soldierGameDataTypeID = bed._SoldierGameDataTypeID;

				GameData.Get().GetDataHandler<SoldierDataHandlerBase>( soldierGameDataTypeID ).HealSoldier();
				EmptyBed( bedIndex, true );

				if( _OnSoldierFinishedHealing != null )
				{
					_OnSoldierFinishedHealing( bedIndex, soldierGameDataTypeID );
				}
			}
		}

		private void EmptyBed( int bedIndex, bool completed )
		{
			Bed bed = _Beds[ bedIndex ];
			string soldierGameDataTypeID = bed._SoldierGameDataTypeID;

			bed._SoldierGameDataTypeID = string.Empty;
			bed._ReferenceDuration = 0;
			bed._Timer.StopTimer();
			SaveBed( bedIndex );

			if( _OnSoldierStopHealing != null )
			{
				_OnSoldierStopHealing( bedIndex, soldierGameDataTypeID, completed );
			}
		}

		private void SaveBed( int bedIndex )
		{
			Bed bed = _Beds[ bedIndex ];
			GameSaveController.Get().SetString( _BedSoldierSaveKeyBase.Format_( bedIndex ), bed._SoldierGameDataTypeID );
			GameSaveController.Get().SetInt( _BedDurationSaveKeyBase.Format_( bedIndex ), bed._ReferenceDuration );
			bed._Timer.Save( GameSaveController.Get(), _BedTimerSaveKeyBase.Format_( bedIndex ) );
		}

		#endregion

		#region Instant healing //----------------------------------------------------------

		/// <summary>
		/// The instant heal of every injured soldier is offered while some wait outside the beds;
		/// once all lie in beds, shortening their healing is offered instead.
		/// </summary>
		public bool CanInstantHealMode()
		{
			return IsBuildingBuilt && CalcInjuredNotHealedSoldiersCount() > 0;
		}

		public bool CanReduceHealingTimeMode()
		{
			return IsBuildingBuilt && CanInstantHealMode() == false && IsHealingSoldiers();
		}

		/// <summary>
		/// The healing time of every injured soldier (waiting or in a bed) in hard currency.
		/// </summary>
		public int CalculateInstantHealAllCostHC()
		{
			float seconds = 0f;

			GameData gameData = GameData.Get();
			for( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
			{
				SoldierDataHandlerBase soldier = gameData.GetSoldierDataHandler( i );
				if( soldier.IsSoldierCreated )
				{
					seconds += soldier.CalcInjuredNotHealedSoldiersCount() * CalcCurrentSoldierHealTime( soldier );
				}
			}

			for( int bedIndex = 0; bedIndex < _Beds.Count; ++bedIndex )
			{
				seconds += GetRemainingSecondsToHeal( bedIndex );
			}

			return gameData.PlayerDataHandler.CalcCreationTimeToHardCurrency( seconds );
		}

		public int GetReduceHealingTimeHCCost()
		{
			return GameData.Get().PlayerDataHandler.CalcCreationTimeToHardCurrency( CalcRemainingSecondsToHealAllSoldiers() );
		}

		public void InstantHealAllForHC()
		{
			if( CanInstantHealMode() )
			{
				var cost = new HardCurrencyPurchaseCostConfiguration( CalculateInstantHealAllCostHC() );
				GamePurchaseManager.Get().PurchaseForHardCurrency( _InstantHealAllPurchaseConfig, cost, ExecuteInstantHealAllForHC );
			}
		}

		public void InstantHealAllByWatchingAds()
		{
			if( CanInstantHealMode() )
			{
				OpenAd( () => ExecuteInstantHealAll() );
			}
		}

		public void ReduceHealingTimeForHC()
		{
			if( CanReduceHealingTimeMode() )
			{
				var cost = new HardCurrencyPurchaseCostConfiguration( GetReduceHealingTimeHCCost() );
				GamePurchaseManager.Get().PurchaseForHardCurrency( _ReduceHealingTimePurchaseConfig, cost, ExecuteFinishHealingNow );
			}
		}

		/// <summary>
		/// The ad shortens the remaining healing as the healing boost does.
		/// </summary>
		public void ReduceHealingTimeByWatchingAds()
		{
			if( CanReduceHealingTimeMode() )
			{
				OpenAd( () => ShortenHealing( _HealingBoost.GetBoostTimeMultiplier() ) );
			}
		}

		private void OpenAd( AdsPlayer.OnWholeAdWatchedDelegate onWatched )
		{
			if( AdsPlayer.Get().IsAdAvailable() )
			{
				AdsPlayer.Get().OpenAd( onWatched, _AdsIcon );
			}
			else
			{
				AdsPlayer.Get().ShowWarningAboutNoAvailableAds( _AdsIcon );
			}
		}

		private bool ExecuteInstantHealAllForHC()
		{
			bool success = ExecuteInstantHealAll();

			if( success && OnInstantHealByHC != null )
			{
				OnInstantHealByHC();
			}

			return success;
		}

		/// <summary>
		/// Every injured soldier is healed at once; the beds are emptied without completing.
		/// </summary>
		private bool ExecuteInstantHealAll()
		{
			bool success = CanInstantHealMode();
			if( success )
			{
				for( int bedIndex = 0; bedIndex < _Beds.Count; ++bedIndex )
				{
					if( _Beds[ bedIndex ].IsOccupied )
					{
						EmptyBed( bedIndex, false );
					}
				}

				GameData gameData = GameData.Get();
				for( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
				{
					SoldierDataHandlerBase soldier = gameData.GetSoldierDataHandler( i );
					soldier.HealSoldiers( soldier.InjuredSoldiers );
				}
			}

			return success;
		}

		/// <summary>
		/// The beds' healing ends on the next timer update.
		/// </summary>
		private bool ExecuteFinishHealingNow()
		{
			bool success = IsHealingSoldiers();
			for( int bedIndex = 0; bedIndex < _Beds.Count; ++bedIndex )
			{
				if( _Beds[ bedIndex ].IsOccupied )
				{
					_Beds[ bedIndex ]._Timer.FastForwardTimerToNow();
					SaveBed( bedIndex );
				}
			}

			return success;
		}

		private void ShortenHealing( float remainingTimeMultiplier )
		{
			for( int bedIndex = 0; bedIndex < _Beds.Count; ++bedIndex )
			{
				if( _Beds[ bedIndex ].IsOccupied )
				{
					_Beds[ bedIndex ]._Timer.FastForwardRemainingTime( remainingTimeMultiplier );
					SaveBed( bedIndex );
				}
			}
		}

		private void OnHealingBoostActivated()
		{
			ShortenHealing( _HealingBoost.GetBoostTimeMultiplier() );
		}

		#endregion

		#region Subclasses //--------------------------------------------------------------------

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			// Number of beds.
			[JsonProperty, SerializeField] public int _HealingCapacity;

			// Relative troop health bonus, e.g. 0.1 adds 10 %.
			[JsonProperty, SerializeField] public float _TroopHPBonus;
		}

		class Bed
		{
			public string _SoldierGameDataTypeID = string.Empty;
			public int _ReferenceDuration;
			public readonly GameDataTimer _Timer = new GameDataTimer();

			public bool IsOccupied { get { return !string.IsNullOrEmpty( _SoldierGameDataTypeID ); } }
		}

		#endregion
	}
}
