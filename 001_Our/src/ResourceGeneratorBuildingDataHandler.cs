/*
 * Supplies per-level data and save keys for the resource generator building, which has no soldier,
 * no skill-tree lock and no localized name. Its level and upgrade-timer save keys are fixed
 * constants, unlike the soldier buildings, which derive theirs from a soldier ID. The maximum
 * level is the length of the only JSON-serialized member, the level list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	[JsonObject(MemberSerialization.OptIn)]
	public class ResourceGeneratorBuildingDataHandler : BuildingDataHandlerBase
	{
		private const string TAG = "ResourceGeneratorBuildingDataHandler: ";

		//***************************************
		//			Building Data
		//***************************************

		[JsonProperty][SerializeField]
		public List<BuildingLevelData> _BuildingLevelData = new List<BuildingLevelData>();

		//***************************************
		//			Save Keys
		//***************************************

		const string _BuildingLevelSaveKey = "ResourceGenerator/BuildingLevel";
		/// <summary>
		/// Returned through BuildingTimerSaveKey, and the level key through BuildingLevelSaveKey.
		/// Changing either string moves the data to a different key.
		/// </summary>
		const string _UpgradeTimerSaveKey = "ResourceGenerator/UpgradeTimer";

		//***************************************
		//			Getters / Setters
		//***************************************

		//***** GameDataTypeHandlerInterface *****

		public override string GameDataTypeID
		{
			get { return "ResourceGenerator"; }
		}

		//***** BuildingDataHandlerBase *****

		public override int MaxBuildingLevel
		{
			get { return _BuildingLevelData.Count; }
			set { _BuildingLevelData.SetSize(value); }
		}

		//***** GameDataTypeHandlerClassCommon *****

		public override string BuildingName { get { return string.Empty; } }

		public override string BuildingLevelSaveKey { get { return _BuildingLevelSaveKey; } }
		protected override string BuildingTimerSaveKey { get
			{ return _UpgradeTimerSaveKey; } }

		//***************************************
		//			Public Functions
		//***************************************

		public override void Initialize()
		{
			// Adds nothing to the base setup, because this building has no lock handler or soldier
			// handler to initialize.
			base.Initialize();
		}

		public override BuildingDataHandlerBase.BuildingLevelDataBase GetBuildingLevelDataBase(int level)
		{
			return GetBuildingLevelData(level);
		}

		public BuildingLevelData GetBuildingLevelData(int level)
		{
			// Level is 1-based, so level 2 reads index 1; level 0 or a level above
			// MaxBuildingLevel throws ArgumentOutOfRangeException.
			return _BuildingLevelData[level - 1];
		}
		//***************************************
		//			Sub-Classes
		//***************************************

		[Serializable]
		public class BuildingLevelData : BuildingDataHandlerBase.BuildingLevelDataBase
		{
		}
	}
}
