using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The vault: while built, it adds soft currency storage and protects a share of the held soft
	/// currency.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class VaultBuildingDataHandler : BuildingDataHandlerBase
	{
		const string TAG = "VaultBuildingDataHandler: ";

		const string _BuildingLevelSaveKey = "Vault/BuildingLevel";
		const string _UpgradeTimerSaveKey = "Vault/UpgradeTimer";

		#region Data storage //------------------------------------------------------------------

		[SerializeField, JsonProperty] public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		BuildingLevelData _CurrentPlayerProperties;

		#endregion

		#region Getters/Setters //----------------------------------------------------------

		public override string GameDataTypeID { get { return "VaultBuilding"; } }

		public override string BuildingName { get { return Localisation.Get().GetString( "VAULT_BUILDING_NAME" ); } }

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
		/// The current level's data; null while the vault is not built.
		/// </summary>
		public BuildingLevelData CurrentPlayerProperties
		{
			get { return _CurrentPlayerProperties; }
		}

		protected override void UpdateLevelBasedValues()
		{
			base.UpdateLevelBasedValues();

			_CurrentPlayerProperties = IsBuildingBuilt ? GetBuildingLevelData( BuildingLevel ) : null;
		}

		#endregion

		#region Subclasses //--------------------------------------------------------------------

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
			// Added to the soft currency capacity.
			[JsonProperty, SerializeField] public SoftCurrency _SoftCurrencyStorage;

			// Share of each held currency that is protected, 0 to 1.
			[JsonProperty, SerializeField] public SoftCurrencyFloat _SoftCurrencyProtection;
		}

		#endregion
	}
}
