/*
 * Runs the cover-making building, whose JSON level data sets how many covers can be made at once
 * plus a cover HP bonus. Initialize creates one slot per the largest slot count of any level and
 * reloads each slot's cover id, start duration and timer from the save; only the first slots
 * allowed by the current level are used. CreateCover checks the slot, pays through
 * GamePurchaseManager and, on success, fills the slot and starts its timer. When the timer reaches
 * zero, the slot empties, that cover's stock grows by one and events fire. Activating the factory
 * boost fast-forwards running timers, and every slot change is saved at once.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The cover institute: covers are made in its slots, one cover a slot, each for the cover's
	/// creation time after its cost is paid; a made cover adds to that cover type's stock, up to
	/// the type's capacity. The factory boost (an ad) shortens the making for a while. Its level
	/// gives the slot count and a cover health bonus.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CoverInstituteBuildingDataHandler : BuildingDataHandlerBase
	{
		const string TAG = "CoverInstituteBuildingDataHandler: ";

		const string _BuildingLevelSaveKey = "CoverInstitute/BuildingLevel";
		const string _UpgradeTimerSaveKey = "CoverInstitute/UpgradeTimer";
		/// <summary>
		/// The slot keys take the slot index through Format_, so each slot index has its own three
		/// keys.
		/// </summary>
		const string _SlotCoverSaveKeyBase = "CoverInstitute/Slots/{0}/Cover";
		const string _SlotTimerSaveKeyBase = "CoverInstitute/Slots/{0}/Timer";
		const string _SlotDurationSaveKeyBase = "CoverInstitute/Slots/{0}/Duration";
		const string _FactoryBoostSaveKey = "CoverInstitute/FactoryBoost";

		#region Data storage //------------------------------------------------------------------

		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		/// <summary>
		/// The JSON boost table; _FactoryBoost is set up from it in Initialize and keeps the
		/// boost's saved state.
		/// </summary>
		[SerializeField, JsonProperty] public UnitCreationBoostData _FactoryBoostData = new UnitCreationBoostData();

		[SerializeField] UnitCreationBoostDataHandler _FactoryBoost = new UnitCreationBoostDataHandler();

		// Message box configuration of paying for a cover.
		[SerializeField] GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _CreateCoverPurchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();

		/// <summary>
		/// Set in UpdateLevelBasedValues; null while the building is not built.
		/// </summary>
		BuildingLevelData _CurrentBuildingData;

		/// <summary>
		/// Sized once in Initialize_Slots to the largest slot count of any level, so a level-up
		/// needs no new slots.
		/// </summary>
		readonly List<CreationSlot> _Slots = new List<CreationSlot>();

		#endregion

		#region Events //------------------------------------------------------------------------

		public delegate void OnCreatingCoverDelegate( int slotIndex, CoverDataHandlerBase coverDataHandler );
		public delegate void OnStoppedCreatingCoverDelegate( int slotIndex, CoverDataHandlerBase coverDataHandler, bool completed );

		public OnCreatingCoverDelegate _OnStartedCreatingCover;
		public OnCreatingCoverDelegate _OnFinishedCreatingCover;
		public OnStoppedCreatingCoverDelegate _OnStoppedCreatingCover;

		// Raised by the covers for a change of any cover type's stock.
		public CoverDataHandlerBase.OnCreatedCoversCountChangedDelegate _OnCreatedCoversCountChanged;

		#endregion

		#region Getters/Setters //----------------------------------------------------------

		public override string GameDataTypeID { get { return "CoverInstituteBuilding"; } }

		public override string BuildingName { get { return Localisation.Get().GetString( "COVER_INSTITUTE_BUILDING_NAME" ); } }

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }

		protected override string BuildingTimerSaveKey { get { return _UpgradeTimerSaveKey; } }

		public override int MaxBuildingLevel { get { return _BuildingLevelData.Count; } set { _BuildingLevelData.SetSize( value ); } }

		public BuildingLevelData GetBuildingLevelData( int level )
		{
			// Levels are 1-based: level 1 reads index 0.
			return _BuildingLevelData[ level - 1 ];
		}

		public override BuildingLevelDataBase GetBuildingLevelDataBase( int level )
		{
			return GetBuildingLevelData( level );
		}

		/// <summary>
		/// The current level's data; null while the institute is not built.
		/// </summary>
		public BuildingLevelData CurrentBuildingData { get { return _CurrentBuildingData; } }

		public UnitCreationBoostDataHandler FactoryBoost { get { return _FactoryBoost; } }

		public int GetCurrentPlayerCreatingCoverSlotsCount()
		{
			// Returns 0 while the building is not built, so FindFreeSlotForCreatingCover and
			// CanStartCreatingCover reject every slot.
			return IsBuildingBuilt ? _CurrentBuildingData._CreatingCoverSlots : 0;
		}

		#endregion

		#region Initialization //----------------------------------------------------------

		public override void Initialize()
		{
			base.Initialize();

			_FactoryBoost.Initialize( _FactoryBoostData, _FactoryBoostSaveKey );
			// With this subscription, a boost started mid-making also shortens the timers already
			// running.
			_FactoryBoost._OnBoostActivated += OnFactoryBoostActivated;

			Initialize_Slots();
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			_CurrentBuildingData = IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel ) : null;
		}

		private void Initialize_Slots()
		{
			_Slots.Clear();

			int maxSlots = 0;
			// For example, levels with 1, 2, 2 and 3 slots give 3 slots.
			for( int level = 1; level <= MaxBuildingLevel; ++level )
			{
				maxSlots = Mathf.Max( maxSlots, GetBuildingLevelData( level )._CreatingCoverSlots );
			}

			for( int slotIndex = 0; slotIndex < maxSlots; ++slotIndex )
			{
				var slot = new CreationSlot();
				// A fresh copy each iteration, because a for-loop variable is one variable for the
				// whole loop and the timer lambdas would otherwise all see maxSlots.
				int index = slotIndex;

				string coverGameDataTypeID = GameSaveController.Get().GetString( _SlotCoverSaveKeyBase.Format_( index ), string.Empty );
				// An empty saved id means the slot was free.
				slot._Cover = string.IsNullOrEmpty( coverGameDataTypeID ) ? null : GameData.Get().GetDataHandler<CoverDataHandlerBase>( coverGameDataTypeID );
				slot._ReferenceDuration = GameSaveController.Get().GetInt( _SlotDurationSaveKeyBase.Format_( index ), 0 );
				slot._Timer.Load( GameSaveController.Get(), _SlotTimerSaveKeyBase.Format_( index ) );
				slot._Timer._OnReachZero += timer => OnSlotTimerReachZero( index );

				_Slots.Add( slot );
			}
		}

		#endregion

		#region Slots //----------------------------------------------------------

		public bool IsCreatingCover( int slotIndex )
		{
			// Out-of-range indices give false instead of throwing.
			return slotIndex >= 0 && slotIndex < _Slots.Count && _Slots[ slotIndex ]._Cover != null;
		}

		public bool IsCreatingCovers()
		{
			return _Slots.Exists( s => s._Cover != null );
		}

		/// <summary>
		/// -1 when every slot is taken.
		/// </summary>
		public int FindFreeSlotForCreatingCover()
		{
			// Searches only the slots the current level unlocks, lowest index first.
			for( int slotIndex = 0; slotIndex < GetCurrentPlayerCreatingCoverSlotsCount() && slotIndex < _Slots.Count; ++slotIndex )
			{
				if( _Slots[ slotIndex ]._Cover == null )
				{
					return slotIndex;
				}
			}

			return -1;
		}

		public IRemainingTime GetCreatingCoverTimer( int slotIndex )
		{
			// No range check here, so an invalid index throws.
			return _Slots[ slotIndex ]._Timer;
		}

		/// <summary>
		/// The making time the slot's cover started with.
		/// </summary>
		public float GetReferenceCreateCoverTime( int slotIndex )
		{
			return IsCreatingCover( slotIndex ) ? _Slots[ slotIndex ]._ReferenceDuration : 0f;
		}

		/// <summary>
		/// Covers of the type being made now.
		/// </summary>
		public int CalculateCurrentlyCreatedCoversCount( string coverGameDataTypeID )
		{
			return _Slots.FindAll( s => s._Cover != null && s._Cover.GameDataTypeID == coverGameDataTypeID ).Count;
		}

		/// <summary>
		/// Until the last slot is done.
		/// </summary>
		public float CalculateCurrentlyCreatedCoversTimeRemaining()
		{
			float remaining = 0f;
			for( int slotIndex = 0; slotIndex < _Slots.Count; ++slotIndex )
			{
				if( IsCreatingCover( slotIndex ) )
				{
					// The largest remaining time wins; for example, slots with 30 s and 90 s left
					// give 90 s.
					remaining = Mathf.Max( remaining, _Slots[ slotIndex ]._Timer.CalcRemainingSeconds() );
				}
			}

			return remaining;
		}

		/// <summary>
		/// The cover's making time, shortened while the factory boost runs.
		/// </summary>
		private int CalcCurrentCreateCoverTime( CoverDataHandlerBase coverDataHandler )
		{
			float time = coverDataHandler.CurrentPlayerCoverProperties.TimeToCreateCover;
			if( _FactoryBoost.IsBoostActive() )
			{
				// For example, 90 s with a multiplier of 0.5 gives 45 s. The result is rounded
				// because the slot stores whole seconds.
				time *= _FactoryBoost.GetBoostTimeMultiplier();
			}

			return Mathf.RoundToInt( time );
		}

		#endregion

		#region Creating covers //----------------------------------------------------------

		public bool CanStartCreatingCover( CoverDataHandlerBase coverDataHandler, int slotIndex )
		{
			// The slot must be unlocked and free, the cover type created, and the cover must
			// report free capacity.
			return IsBuildingBuilt
				&& slotIndex >= 0 && slotIndex < GetCurrentPlayerCreatingCoverSlotsCount() && slotIndex < _Slots.Count
				&& _Slots[ slotIndex ]._Cover == null
				&& coverDataHandler.IsCoverCreated
				&& coverDataHandler.CalcFreeNotCreatedCoverCapacity() > 0;
		}

		public void CreateCover( CoverDataHandlerBase coverDataHandler )
		{
			// With no free slot the index is -1, which the next overload rejects with a warning.
			CreateCover( coverDataHandler, FindFreeSlotForCreatingCover() );
		}

		/// <summary>
		/// Pays the cover's cost; the making starts only when the purchase goes through.
		/// </summary>
		public void CreateCover( CoverDataHandlerBase coverDataHandler, int slotIndex )
		{
			if( CanStartCreatingCover( coverDataHandler, slotIndex ) == false )
			{
				Debug.LogWarning( TAG + "Cannot start creating " + coverDataHandler.GameDataTypeID + " in slot " + slotIndex + "." );
				return;
			}

			// ExecuteCreateCover runs only as the purchase's success callback, and its bool goes
			// back to the purchase manager.
			GamePurchaseManager.Get().PurchaseForSoftCurrency( _CreateCoverPurchaseConfig,
				coverDataHandler.CurrentPlayerCoverProperties._CreateCoverCost,
				() => ExecuteCreateCover( coverDataHandler, slotIndex ) );
		}

		private bool ExecuteCreateCover( CoverDataHandlerBase coverDataHandler, int slotIndex )
		{
			// Checked again, as the state may have changed while the purchase was pending.
			bool success = CanStartCreatingCover( coverDataHandler, slotIndex );
			if( success )
			{
				CreationSlot slot = _Slots[ slotIndex ];
				slot._Cover = coverDataHandler;
				// The starting duration is kept to show progress; the boost counts only if it is
				// active at this moment.
				slot._ReferenceDuration = CalcCurrentCreateCoverTime( coverDataHandler );
				slot._Timer.StartTimer( slot._ReferenceDuration );
				// Saved at once so Initialize_Slots restores the slot after a restart.
				SaveSlot( slotIndex );

				if( _OnStartedCreatingCover != null )
				{
					_OnStartedCreatingCover( slotIndex, coverDataHandler );
				}
			}

			return success;
		}

		private void OnSlotTimerReachZero( int slotIndex )
		{
			CreationSlot slot = _Slots[ slotIndex ];
			// Does nothing when the slot is already empty, so a repeated zero event adds no stock.
			if( slot._Timer.CanFinishTimedOperation && slot._Cover != null )
			{
				CoverDataHandlerBase coverDataHandler = slot._Cover;

				// The slot is freed and saved before the stock change and the events, so handlers
				// can already start a new cover in it.
				slot._Cover = null;
				slot._ReferenceDuration = 0;
				slot._Timer.StopTimer();
				SaveSlot( slotIndex );

				coverDataHandler.ChangeCreatedCoversCount( 1 );

				if( _OnStoppedCreatingCover != null )
				{
					// The stopped event, with completed true, comes before the finished event.
					_OnStoppedCreatingCover( slotIndex, coverDataHandler, true );
				}

				if( _OnFinishedCreatingCover != null )
				{
					_OnFinishedCreatingCover( slotIndex, coverDataHandler );
				}
			}
		}

		private void SaveSlot( int slotIndex )
		{
			CreationSlot slot = _Slots[ slotIndex ];
			GameSaveController.Get().SetString( _SlotCoverSaveKeyBase.Format_( slotIndex ), slot._Cover != null ? slot._Cover.GameDataTypeID : string.Empty );
			GameSaveController.Get().SetInt( _SlotDurationSaveKeyBase.Format_( slotIndex ), slot._ReferenceDuration );
			slot._Timer.Save( GameSaveController.Get(), _SlotTimerSaveKeyBase.Format_( slotIndex ) );
		}

		private void OnFactoryBoostActivated()
		{
			for( int slotIndex = 0; slotIndex < _Slots.Count; ++slotIndex )
			{
				if( IsCreatingCover( slotIndex ) )
				{
					// Running timers get the same multiplier as new covers, and each changed slot
					// is saved.
					_Slots[ slotIndex ]._Timer.FastForwardRemainingTime( _FactoryBoost.GetBoostTimeMultiplier() );
					SaveSlot( slotIndex );
				}
			}
		}

		#endregion

		#region Subclasses //--------------------------------------------------------------------

		/// <summary>
		/// One entry per level in _BuildingLevelData; across all levels its slot count also sets
		/// the size of the slot list.
		/// </summary>
		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			// Number of covers made at the same time.
			[JsonProperty, SerializeField] public int _CreatingCoverSlots;

			// Relative cover health bonus, e.g. 0.1 adds 10 %.
			[JsonProperty, SerializeField] public float _CoverHPBonus;
		}

		/// <summary>
		/// Runtime state of one slot: the cover being made (null when free), its starting duration
		/// and its timer, all saved under that slot's keys.
		/// </summary>
		class CreationSlot
		{
			public CoverDataHandlerBase _Cover;
			public int _ReferenceDuration;
			public readonly GameDataTimer _Timer = new GameDataTimer();
		}

		#endregion
	}
}
