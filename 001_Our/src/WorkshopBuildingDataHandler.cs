using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The workshop: its level unlocks emplacement levels and adds an emplacement damage bonus; it
	/// upgrades one emplacement at a time and tells when an emplacement upgrade starts and ends.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class WorkshopBuildingDataHandler : BuildingDataHandlerBase
	{
		const string TAG = "WorkshopBuildingDataHandler: ";

		const string _BuildingLevelSaveKey = "Workshop/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Workshop/UpgradeTimer";

		#region Data storage //------------------------------------------------------------------

		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		// Message box configuration of an emplacement upgrade paid with soft currency.
		[SerializeField] public GamePurchaseManager.PurchaseForSoftCurrencyConfiguration _UpgradeEmplacementPurchaseConfig = new GamePurchaseManager.PurchaseForSoftCurrencyConfiguration();

		// Message box configuration of finishing an emplacement upgrade at once for hard currency.
		[SerializeField] public GamePurchaseManager.PurchaseForHardCurrencyConfiguration _InstantEmplacementUpgradePurchaseConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		BuildingLevelData _CurrentPlayerProperties;

		readonly List<EmplacementDataHandlerBase> _EmplacementList = new List<EmplacementDataHandlerBase>();

		#endregion

		public System.Action< EmplacementDataHandlerBase > _OnEmplacementStartUpgrading;
		public System.Action< EmplacementDataHandlerBase > _OnEmplacementFinishUpgrading;

		#region Getters/Setters //----------------------------------------------------------

		public override string GameDataTypeID { get { return "WorkshopBuilding"; } }

		public override string BuildingName { get { return Localisation.Get().GetString( "WORKSHOP_BUILDING_NAME" ); } }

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
		/// The current level's data; null while the workshop is not built.
		/// </summary>
		public BuildingLevelData CurrentPlayerProperties
		{
			get { return _CurrentPlayerProperties; }
		}

		/// <summary>
		/// The emplacements the workshop upgrades, in game data order.
		/// </summary>
		public List<EmplacementDataHandlerBase> EmplacementList
		{
			get { return _EmplacementList; }
		}

		#endregion

		#region Emplacements //----------------------------------------------------------

		public override void Initialize()
		{
			// The list exists before the level is loaded, so the level change reaches every
			// emplacement.
			Initialize_EmplacementList();
			base.Initialize();
		}

		public bool IsEmplacementUpgrading()
		{
			return _EmplacementList.Exists( e => e.IsUpgrading() );
		}

		private void Initialize_EmplacementList()
		{
			_EmplacementList.Clear();

			foreach( var dataHandler in GameData.Get().AllDataHandlers.Values )
			{
				EmplacementDataHandlerBase emplacement = dataHandler as EmplacementDataHandlerBase;
				if( emplacement == null || emplacement.IsAvailableInWorkshopBuilding == false )
				{
					continue;
				}

				_EmplacementList.Add( emplacement );

				emplacement._OnEmplacementStartedUpgrade += () => OnEmplacementStartUpgrading( emplacement );
				emplacement._OnEmplacementLevelChanged += ( newLevel, oldLevel ) => OnEmplacementFinishUpgrading( emplacement );
			}
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			_CurrentPlayerProperties = IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel ) : null;

			// The damage bonus is part of every emplacement's properties.
			for( int i = 0; i < _EmplacementList.Count; ++i )
			{
				_EmplacementList[ i ].OnWorkshopPropertiesUpdated();
			}
		}

		void OnEmplacementStartUpgrading( EmplacementDataHandlerBase emplacement )
		{
			if( _OnEmplacementStartUpgrading != null )
			{
				_OnEmplacementStartUpgrading( emplacement );
			}
		}

		void OnEmplacementFinishUpgrading( EmplacementDataHandlerBase emplacement )
		{
			if( _OnEmplacementFinishUpgrading != null )
			{
				_OnEmplacementFinishUpgrading( emplacement );
			}
		}

		#endregion

		#region Subclasses //--------------------------------------------------------------------

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			// Relative emplacement damage bonus, e.g. 0.1 adds 10 %.
			[JsonProperty, SerializeField] public float _EmplacementDamageBonus;
		}

		#endregion
	}
}
