/*
 * Supplies per-level gate properties, taking the gate's level from the workshop building's level
 * instead of storing one. Initialize checks that both have the same number of levels, subscribes
 * to workshop level changes and picks the current level's entry. Each later workshop level change
 * picks the entry again and is passed on through _OnGateLevelChanged. A level below 1 means no
 * gate is built, and the current properties are then null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using System.Diagnostics;

namespace Our
{
    /// <summary>
    /// With OptIn, Newtonsoft serializes only members marked JsonProperty: the level list and each
    /// level's health.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GateDataHandler : GameDataHandlerBase
    {
        public override string GameDataTypeID { get { return "GateData"; } }

        //--------------------------------------------------------------------------------
        // PRIVATE MEMBERS
        //-
        private const string        TAG             = "GateDataHandler: ";
        
        [JsonProperty]
        [SerializeField] 
        private List<GateLevelData>       _GateLevelData    = new List<GateLevelData>();

        [TableEditorRowLevelData]
        [Serializable]
        public class GateLevelData
        {
            [JsonProperty] [SerializeField] [TableEditor.IncrementedNumberColumn]
            public int _Health;
        }

        private GateLevelData _CurrentPlayerGateProperties = null;

        //--------------------------------------------------------------------------------
        // PUBLIC MEMBERS
        //---

        public const int _MinGateLevel = 1;

        public int MaxGateLevel
        {
            get{ return this._GateLevelData.Count; }
        }

        public int CurrentPlayerGateLevel
        {
            get 
            { 
                return GameData.Get().WorkshopBuildingDataHandler.BuildingLevel;
            }
        }
        public bool IsGateBuilt { get{ return CurrentPlayerGateLevel >= _MinGateLevel; } }

        public GateLevelData CurrentPlayerGateProperties
        {
            get
            {
                // The error is only logged; the getter still returns the cached value, which is
                // null when no gate is built.
                if(!IsGateBuilt)
                {
                    UnityEngine.Debug.LogError(TAG + "Accessing gate properties while gate wasn't even created!");
                }
                return this._CurrentPlayerGateProperties;
            }
            set { _CurrentPlayerGateProperties = value; }
        }

        public delegate void OnGateLevelChanged(int newLevel, int oldLevel);
        public OnGateLevelChanged _OnGateLevelChanged = null;

        //--------------------------------------------------------------------------------
        // METHODS
        //---
        public GateLevelData GetDataForLevel(int level)
        {
            // Levels are 1-based: level 1 reads entry 0 and level MaxGateLevel reads the last
            // entry. Any level outside 1..MaxGateLevel makes the List indexer throw.
            return this._GateLevelData[level - 1];
        }

        // Overriden methods
        public override void Initialize()
        {
            if(MaxGateLevel != GameData.Get().WorkshopBuildingDataHandler.MaxBuildingLevel)
            {
                UnityEngine.Debug.LogError(TAG + StringExtensions.Format_("{0}: maximal level of workshop building ({1}) and gate data ({2}) are different!", name, GameData.Get().WorkshopBuildingDataHandler.MaxBuildingLevel, MaxGateLevel), this);
            }

            // Subscribing before the first update keeps the cached properties in step with every
            // later workshop level change. This needs the workshop handler to exist already, which
            // the deserialize-first pass in GameData provides.
            GameData.Get().WorkshopBuildingDataHandler._OnBuildingLevelChanged += this.OnWorkshopBuildingLevelChanged;

            base.Initialize();
            
            this.UpdateLevelBasedValues();
        }
    

        private void UpdateLevelBasedValues()
        {
            if(IsGateBuilt)
            {
                CurrentPlayerGateProperties = GetDataForLevel(CurrentPlayerGateLevel);
            }
            else
            {
                CurrentPlayerGateProperties = null;
            }
        }

        private void OnWorkshopBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            this.UpdateLevelBasedValues();
            if(this._OnGateLevelChanged != null)
            {
                // Passes on the workshop's new and old levels as the gate's, after the cached
                // properties have already been refreshed.
                this._OnGateLevelChanged(newBuildingLevel, oldBuildingLevel);
            }
        }
    }
}
