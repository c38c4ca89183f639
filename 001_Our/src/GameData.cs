/*
 * Holds every game data handler as a serialized field and makes them reachable by type ID, by
 * category or through typed properties. When the object is enabled, InitSelf gathers the non-null
 * handler fields into a dictionary keyed by GameDataTypeID and into separate soldier and building
 * lists, then clears the initialized flag. InitializeGameData must be called after that: it
 * deserializes every handler first and only then calls Initialize on each, so handlers can look
 * each other up while initializing. ReinitializeGameData repeats both steps, and the static
 * CreateGameDataHashTable builds per-handler hashes that leave out player data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    /// <summary>
    /// Derives from GameDataBase, whose static Get returns the shared instance that GameData.Get
    /// casts back to this type.
    /// </summary>
    public class GameData : GameDataBase
    {
        //-------------------------------------------------------------------------
        // PUBLIC MEMBERS
        //-------------------------------------------------------------------------
        // All published data handlers
        public MissionDatabaseHandler         MissionDatabaseHandler       { get { return this._MissionDatabaseHandler;       } }

        // Soldier data handlers
        public MachineGunnerDataHandler       MachineGunnerDataHandler     { get { return this._MachineGunnerDataHandler;     } }
        public MedicDataHandler               MedicDataHandler             { get { return this._MedicDataHandler;             } }
        public RiflemanDataHandler            RiflemanDataHandler          { get { return this._RiflemanDataHandler;          } }
        public EngineerDataHandler            EngineerDataHandler          { get { return this._EngineerDataHandler;          } }
        public ShotgunnerDataHandler          ShotgunnerDataHandler        { get { return this._ShotgunnerDataHandler;        } }
        public CannoneerDataHandler           CannoneerDataHandler         { get { return this._CannoneerDataHandler;         } }

        // Defense data handler
        public TurretMachinegunDataHandler    TurretMachinegunDataHandler  { get { return this._TurretMachinegunDataHandler;  } }
        public TurretMortarDataHandler        TurretMortarDataHandler      { get { return this._TurretMortarDataHandler;      } }
        public TurretCannonDataHandler        TurretCannonDataHandler      { get { return this._TurretCannonDataHandler;      } }
        public TurretBarricadeDataHandler     TurretBarricadeDataHandler   { get { return this._TurretBarricadeDataHandler;   } }
        public TurretAcidLobberDataHandler    TurretAcidLobberDataHandler  { get { return this._TurretAcidLobberDataHandler;  } }
        public TurretZapperDataHandler        TurretZapperDataHandler      { get { return this._TurretZapperDataHandler;      } }
        public TrapAcidLobberDataHandler      TrapAcidLobberDataHandler    { get { return this._TrapAcidLobberDataHandler;    } }
        public TrapMineDataHandler            TrapMineDataHandler          { get { return this._TrapMineDataHandler;          } }
        public TrapMudDataHandler             TrapMudDataHandler           { get { return this._TrapMudDataHandler;           } }
        public BasicGeneratorDataHandler      BasicGeneratorDataHandler    { get { return this._BasicGeneratorDataHandler;    } }

        // Building data handlers
        public MachineGunnerBuildingDataHandler       MachineGunnerBuildingDataHandler        { get { return this._MachineGunnerBuildingDataHandler; } }
        public MedicBuildingDataHandler               MedicBuildingDataHandler                { get { return this._MedicBuildingDataHandler; } }
        public RiflemanBuildingDataHandler            RiflemanBuildingDataHandler             { get { return this._RiflemanBuildingDataHandler; } }
        public EngineerBuildingDataHandler            EngineerBuildingDataHandler             { get { return this._EngineerBuildingDataHandler; } }
        public ShotgunnerBuildingDataHandler          ShotgunnerBuildingDataHandler           { get { return this._ShotgunnerBuildingDataHandler; } }
        public CannoneerBuildingDataHandler           CannoneerBuildingDataHandler            { get { return this._CannoneerBuildingDataHandler; } }
        public HeadquartersBuildingDataHandler        HeadquartersBuildingDataHandler         { get { return this._HeadquartersBuildingDataHandler; } }
        public CommanderBuildingDataHandler           CommanderDataHandler                    { get { return this._CommanderDataHandler; } }
        public HospitalBuildingDataHandler            HospitalDataHandler                     { get { return this._HospitalDataHandler; } }
        public CoverInstituteBuildingDataHandler      CoverBuildingDataHandler                { get { return this._CoverBuildingDataHandler; } }
        public ScrapyardBuildingDataHandler           ScrapyardDataHandler                    { get { return this._ScrapyardDataHandler; } }
        public ResourceGeneratorBuildingDataHandler   ResourceGeneratorDataHandler            { get { return this._ResourceGeneratorDataHandler; } }
        public ArsenalBuildingDataHandler             ArsenalBuildingDataHandler              { get { return this._ArsenalBuildingDataHandler; } }
        public WorkshopBuildingDataHandler            WorkshopBuildingDataHandler             { get { return this._WorkshopBuildingDataHandler; } }
        public Cover1x1BuildingDataHandler            Cover1x1BuildingDataHandler             { get { return this._Cover1x1BuildingDataHandler; } }
        public Cover1x2BuildingDataHandler            Cover1x2BuildingDataHandler             { get { return this._Cover1x2BuildingDataHandler; } }
        public Cover1x3BuildingDataHandler            Cover1x3BuildingDataHandler             { get { return this._Cover1x3BuildingDataHandler; } }
        public Cover1x1DataHandler                    Cover1x1DataHandler                     { get { return this._Cover1x1DataHandler; } }
        public Cover1x2DataHandler                    Cover1x2DataHandler                     { get { return this._Cover1x2DataHandler; } }
        public Cover1x3DataHandler                    Cover1x3DataHandler                     { get { return this._Cover1x3DataHandler; } }
        public VaultBuildingDataHandler               VaultBuildingDataHandler                { get { return this._VaultBuildingDataHandler; } }
        public GateBuildingDataHandler                GateBuildingDataHandler                 { get { return this._GateBuildingDataHandler; } }

        
        // Other data handlers
        public PlayerDataHandler                      PlayerDataHandler                       { get { return this._PlayerDataHandler; } }
        public PurchaseDataHandler                    PurchaseDataHandler                     { get { return this._PurchaseDataHandler; } }
        public GateDataHandler                        GateDataHandler                         { get { return this._GateDataHandler; } }
        public DynamicServerDataHandler               DynamicServerDataHandler                { get { return this._DynamicServerDataHandler; } }
        public CloudDailyQuestsData                   CloudDailyQuestsData                    { get { return this._CloudDailyQuestsData; } }

        // Accessors to data handler dictionary
        public Dictionary<string, GameDataHandlerBase> AllDataHandlers { get { return this._AllDataHandlers; } }
        /// <summary>
        /// Builds a new dictionary on each call from the registered handlers that cast to T with
        /// 'as', keeping their type ID keys. Handlers of other types give null from the cast and
        /// are skipped, so the result is empty when none match, and also before InitSelf has filled
        /// the registry.
        /// </summary>
        public Dictionary<string, T> GetAllDataHandlersOfType<T>() where T : class
        {
            var result = new Dictionary<string, T>();
            foreach(var dataHandlerPair in this._AllDataHandlers)
            {
                var cast = dataHandlerPair.Value as T;
                if(cast == null)
                    continue;

                result[dataHandlerPair.Key] = dataHandlerPair.Value as T;
            }
            return result;
        }
        /// <summary>
        /// Copies the registry into a fresh dictionary on every read, leaving out the entry keyed
        /// "PlayerData". Callers can add or remove entries in the copy without touching the
        /// registry, but the handler objects in it are the same shared instances.
        /// </summary>
        public Dictionary<string, GameDataHandlerBase> AllDataHandlersExcludingPlayerData 
        {
            get 
            {
                var result = new Dictionary<string, GameDataHandlerBase>();

                foreach(var dataHandler in this._AllDataHandlers)
                {
                    if (dataHandler.Key == "PlayerData")
                        continue;

                    result[dataHandler.Key] = dataHandler.Value;
                }

                return result;
            }
        }

        //-------------------------------------------------------------------------
        // PRIVATE MEMBERS
        //-------------------------------------------------------------------------
        [SerializeField] protected       MissionDatabaseHandler      _MissionDatabaseHandler;
        
        // Soldier data handlers
        [SerializeField] protected       MachineGunnerDataHandler    _MachineGunnerDataHandler;
        /// <summary>
        /// Handler references are assigned through Unity serialization. Any left empty are skipped
        /// by InitSelf, InitializeGameData and CreateGameDataHashTable, so a missing handler only
        /// shows up when something looks it up.
        /// </summary>
        [SerializeField] protected       MedicDataHandler            _MedicDataHandler;
        [SerializeField] protected       RiflemanDataHandler         _RiflemanDataHandler;
        [SerializeField] protected       EngineerDataHandler         _EngineerDataHandler;
        [SerializeField] protected       ShotgunnerDataHandler       _ShotgunnerDataHandler;
        [SerializeField] protected       CannoneerDataHandler        _CannoneerDataHandler;

        // Defense data handlers
        [SerializeField] protected       TurretMachinegunDataHandler _TurretMachinegunDataHandler;
        [SerializeField] protected       TurretMortarDataHandler     _TurretMortarDataHandler;
        [SerializeField] protected       TurretCannonDataHandler     _TurretCannonDataHandler;
        [SerializeField] protected       TurretBarricadeDataHandler  _TurretBarricadeDataHandler;
        [SerializeField] protected       TurretAcidLobberDataHandler _TurretAcidLobberDataHandler;
        [SerializeField] protected       TurretZapperDataHandler     _TurretZapperDataHandler;
        [SerializeField] protected       TrapAcidLobberDataHandler   _TrapAcidLobberDataHandler;
        [SerializeField] protected       TrapMineDataHandler         _TrapMineDataHandler;
        [SerializeField] protected       TrapMudDataHandler          _TrapMudDataHandler;
        [SerializeField] protected       BasicGeneratorDataHandler   _BasicGeneratorDataHandler;
        [SerializeField] protected       ObstacleDataHandler         _ObstacleDataHandler;
        
        // Building data handlers
        [SerializeField] protected       MachineGunnerBuildingDataHandler          _MachineGunnerBuildingDataHandler;
        [SerializeField] protected       MedicBuildingDataHandler                  _MedicBuildingDataHandler;
        [SerializeField] protected       RiflemanBuildingDataHandler               _RiflemanBuildingDataHandler;
        [SerializeField] protected       EngineerBuildingDataHandler               _EngineerBuildingDataHandler;
        [SerializeField] protected       ShotgunnerBuildingDataHandler             _ShotgunnerBuildingDataHandler;
        [SerializeField] protected       CannoneerBuildingDataHandler              _CannoneerBuildingDataHandler;
        /// <summary>
        /// Unlike its neighbours this field is public, so it can be read or replaced directly as
        /// well as through HeadquartersBuildingDataHandler.
        /// </summary>
        [SerializeField] public         HeadquartersBuildingDataHandler           _HeadquartersBuildingDataHandler;
        [SerializeField] protected       CommanderBuildingDataHandler              _CommanderDataHandler;
        [SerializeField] protected       HospitalBuildingDataHandler               _HospitalDataHandler;
        [SerializeField] protected       CoverInstituteBuildingDataHandler         _CoverBuildingDataHandler;
        [SerializeField] protected       ScrapyardBuildingDataHandler              _ScrapyardDataHandler;
        [SerializeField] protected       ResourceGeneratorBuildingDataHandler      _ResourceGeneratorDataHandler;
        /// <summary>
        /// FormerlySerializedAs makes Unity load values stored under the named field into this
        /// field when it deserializes the asset.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_ArmoryBuildingDataHandler")]
        [SerializeField] protected       ArsenalBuildingDataHandler                _ArsenalBuildingDataHandler;
        [UnityEngine.Serialization.FormerlySerializedAs("_ArsenalBuildingDataHandler")]
        [SerializeField] protected       WorkshopBuildingDataHandler               _WorkshopBuildingDataHandler;
        [SerializeField] protected       Cover1x1BuildingDataHandler               _Cover1x1BuildingDataHandler;
        [SerializeField] protected       Cover1x2BuildingDataHandler               _Cover1x2BuildingDataHandler;
        [SerializeField] protected       Cover1x3BuildingDataHandler               _Cover1x3BuildingDataHandler;
        [SerializeField] protected       Cover1x1DataHandler                       _Cover1x1DataHandler;
        [SerializeField] protected       Cover1x2DataHandler                       _Cover1x2DataHandler;
        [SerializeField] protected       Cover1x3DataHandler                       _Cover1x3DataHandler;
        [SerializeField] protected       VaultBuildingDataHandler                  _VaultBuildingDataHandler;
        [SerializeField] protected       GateBuildingDataHandler                   _GateBuildingDataHandler;


        // Other data handlers
        [SerializeField] protected       PlayerDataHandler                       _PlayerDataHandler;
        [SerializeField] protected       PurchaseDataHandler                     _PurchaseDataHandler;
        [SerializeField] protected       GateDataHandler                         _GateDataHandler;
        [SerializeField] protected       DynamicServerDataHandler                _DynamicServerDataHandler;
        [SerializeField] protected       CloudDailyQuestsData                    _CloudDailyQuestsData;

        /// <summary>
        /// Set only by InitializeGameData after both of its passes finish, and cleared by InitSelf,
        /// so every enable or ReinitializeGameData reopens initialization.
        /// </summary>
        private bool _DataInitialized = false;

        /// <summary>
        /// Both category lists are rebuilt by InitSelf and keep the order in which GetFields
        /// returned the handlers, which is the order that index-based access sees.
        /// </summary>
        private List<SoldierDataHandlerBase>                _AllSoldierTypes     = new List<SoldierDataHandlerBase>();
        private List<BuildingDataHandlerBase>               _AllBuildingTypes    = new List<BuildingDataHandlerBase>();
        /// <summary>
        /// Registry keyed by each handler's GameDataTypeID; GetDataHandler,
        /// GetAllDataHandlersOfType and AllDataHandlersExcludingPlayerData all read from it.
        /// </summary>
        private Dictionary<string, GameDataHandlerBase>     _AllDataHandlers     = new Dictionary<string, GameDataHandlerBase>();

        //-------------------------------------------------------------------------
        // METHODS
        //-------------------------------------------------------------------------
        public int GetSoldierDataHandlersCount()
        {
            return this._AllSoldierTypes.Count;
        }

        /// <summary>
        /// The index must be between 0 and GetSoldierDataHandlersCount() - 1. An index outside that
        /// range is logged, and the List indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        public SoldierDataHandlerBase GetSoldierDataHandler(int index)
        {
            if(index < 0 || index >= this._AllSoldierTypes.Count)
            {
                Debug.LogError("GameData: Index is out of range!");
            }

            return this._AllSoldierTypes[index];
        }

        public int GetBuildingDataHandlersCount()
        {
            return this._AllBuildingTypes.Count;
        }

        /// <summary>
        /// Same range rule as GetSoldierDataHandler, against GetBuildingDataHandlersCount().
        /// </summary>
        public BuildingDataHandlerBase GetBuildingDataHandler(int index)
        {
            if(index < 0 || index >= this._AllBuildingTypes.Count)
            {
                Debug.LogError("GameData: Index is out of range!");
            }

            return this._AllBuildingTypes[index];
        }

        // Interface methods
        public T GetDataHandler<T>(string dataHandlerTypeID) where T : GameDataHandlerBase
        {
            // An unknown ID makes the dictionary indexer throw KeyNotFoundException. A known ID
            // whose handler is not a T returns null through 'as' instead.
            return this._AllDataHandlers[dataHandlerTypeID] as T;
        }

        public GameData() { }
        /// <summary>
        /// If the shared instance is some other GameDataBase subtype, this cast throws
        /// InvalidCastException.
        /// </summary>
        public static GameData Get()
        {
            return (GameData)GameDataBase.Get();
        }

        #region Callbacks
        /// <summary>
        /// Rebuilds the registry every time the object is enabled, after the base callback runs.
        /// This also clears DataInitialized, so InitializeGameData has to run again after each
        /// enable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            this.InitSelf();
        }

        public override void OnAppAwake()
        {
        }
        #endregion

        //-------------------------------------------------------------------------
        // PRIVATE METHODS
        //-------------------------------------------------------------------------
        
        /// <summary>
        /// Populate internal dictionaries for easier accessing and grouping of specific data handlers.
        /// </summary>
        private void InitSelf()
        {
            // Clearing first keeps handlers registered by an earlier enable or reinitialization
            // from being added twice, which would otherwise trip the duplicate-key check below.
            this._AllDataHandlers.Clear();
            this._AllBuildingTypes.Clear();
            this._AllSoldierTypes.Clear();

            // Add all possible data handlers to dictionary 
            var allDataHandlers = this.GetFields<GameDataHandlerBase>();
            for(int i = 0; i < allDataHandlers.Count; i++)
            {
                if (allDataHandlers[i] == null)
                    // null value is not an error - this way handlers
                    // can be temporarily turned off if needed
                    continue;

                // When two handlers report the same GameDataTypeID, the clash is logged here and
                // Dictionary.Add then throws ArgumentException. The loop stops at that point, so
                // later handlers are not registered or sorted into the category lists.
                if (this._AllDataHandlers.ContainsKey(allDataHandlers[i].GameDataTypeID))
                {
                    Debug.LogError("GameData: KEY '" + allDataHandlers[i].GameDataTypeID + "' ALREADY EXISTS, POSSIBLE DATA CORRUPTION!");
                }
                this._AllDataHandlers.Add(allDataHandlers[i].GameDataTypeID, allDataHandlers[i]);

                // A handler goes into at most one category list. The soldier check comes first, so
                // a handler deriving from both bases is listed only as a soldier; any other
                // handler is held in the dictionary alone.
                if (allDataHandlers[i] is SoldierDataHandlerBase)
                {
                    this._AllSoldierTypes.Add((SoldierDataHandlerBase)allDataHandlers[i]);
                }
                else if (allDataHandlers[i] is BuildingDataHandlerBase)
                {
                    this._AllBuildingTypes.Add((BuildingDataHandlerBase)allDataHandlers[i]);
                }
            }

            // Registering handlers does not deserialize or initialize them, so the flag is reset
            // here and InitializeGameData is still required.
            this._DataInitialized = false;
        }


        #region Initialization & Reinitialization
        public bool DataInitialized { get { return _DataInitialized; } }
        /// <summary>
        /// Runs once per InitSelf. A second call while the flag is set only logs a warning and
        /// returns, leaving the handlers as they were.
        /// </summary>
        public void InitializeGameData()
        {
            if(this._DataInitialized)
            {
                Debug.LogWarning("GameData: Trying to initialize already initialized data handlers, this is not allowed.");
                return;
            }
            
            // The order in which the data is deserialized and initialized matters -
            // when initialized, data can call other data handlers - so the to-be-called-handler needs to exist first!
            var fields = this.GetFields<GameDataHandlerBase>();

            // Deserialization of database has to be done before any Initialize is called
            // as components might do things like load asset bundles from external resources, etc
            for(int i = 0; i < fields.Count; i++)
            {
                if (fields[i] == null)
                    continue;

                // Goes through DeserializeData, which just calls the handler's own Deserialize.
                this.DeserializeData(fields[i]);
            }

            for (int i = 0; i < fields.Count; ++i)
            {
                if (fields[i] == null)
                    continue;

                // Initialize runs in the order GetFields returns the fields. A handler whose
                // Initialize reaches another handler, as GateDataHandler does with the workshop
                // handler, depends on that handler having been deserialized in the first pass.
                fields[i].Initialize();
            }
            
            // Set only after both loops complete. An exception from any handler leaves the flag
            // false, so a later call starts again from deserialization.
            this._DataInitialized = true;
        }

        /// <summary>
        /// InitSelf re-registers the handlers and clears the flag, which lets InitializeGameData
        /// pass its guard and run both passes again on the same handler objects.
        /// </summary>
        public void ReinitializeGameData()
        {
            this.InitSelf();
            this.InitializeGameData();
        }

        private void DeserializeData(GameDataHandlerBase dataHandler)
        {
            dataHandler.Deserialize();
        }
        #endregion
        #region GameData save & load checksum
        public const string GameDataHashTableKey = "GameDataHashTable";

        /// <summary>
        /// Maps each handler's type ID to its ComputeHash value, using the array passed in rather
        /// than the registry. A null or empty array gives an empty dictionary; null entries and the
        /// "PlayerData" handler are skipped, and a later handler with the same ID overwrites an
        /// earlier one. If any ComputeHash throws, the exception is logged and null is returned
        /// instead of a partial table, so callers must tell null apart from empty.
        /// </summary>
        public static Dictionary<string, string> CreateGameDataHashTable(GameDataHandlerBase[] handlers)
        {
            var result = new Dictionary<string, string>();
            if(handlers == null || handlers.Length == 0)
                return result;

            try
            {
                for(int i = 0; i < handlers.Length; ++i)
                {
                    if (handlers[i] == null)
                        continue;//null values are allowed - dangerous but easy way how someone can temporarily turn off data handler

                    if(handlers[i].GameDataTypeID == "PlayerData")
                        continue;

                    result[handlers[i].GameDataTypeID] = handlers[i].ComputeHash();
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                return null;
            }

            return result;
        }
        #endregion
        #region
        private const string TAG = "GameData: ";
        #endregion
    }
}
