using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Our.UI;


namespace Our
{
	/// <summary>
	/// Singleton hub that fans every analytics event out to each enabled GameplayEventLoggerClient
	/// component on the same GameObject. Running totals are stored in GameSaveController under keys
	/// prefixed with _SaveStringRoot.
	/// </summary>
	public class GameplayEventLogger : MonoBehaviour
	{
		#region DOCUMENTED EVENT IDENTIFIERS

		/// <summary>
		/// Event names for SendTutorialEvent. Each value must match its entry in the list below,
		/// since the strings are forwarded to the clients unchanged.
		/// </summary>
		public class TUTORIALEVENTS
		{
			/*
			tcTutorial01Started - tutorial 1 battle intro started
			tcTutorial01SoldierPlaced - the soldier was placed on the grid in tutorial 1
			tcTutorial01CoverPlaced - the cover was placed on the grid in tutorial 1
			tcTutorial01Finished - tutorial 1 is finished
			tcTutorial02Started - tutorial 2 battle intro started
			tcTutorial02SoldierPlaced - the soldier was placed on the grid in tutorial 2
			tcTutorial02CoverPlaced - the cover was placed on the grid in tutorial 2
			tcTutorial02BatteryDestroyed - the battery was destroyed in tutorial 2
			tcTutorial02SoldierMoved - the soldier was moved on the grid in tutorial 2
			tcTutorial02Finished - tutorial 2 is finished
			tcTutorial_m01HQBuilt - militarybase is built in world map
			tcTutorial_m01BarracksBuilt - barracks is built
			tcTutorial_m01HQEntered - player enters militarybase
			tcTutorial_m01PlayNextMapClicked - player clicked on NextMap button in mission select menu
			tcTutorial_m02CoverLabBuilt - player built a cover lab
			tcTutorial_m02FactoryBuilt - player built a cover factory
			tcTutorial_m02FactoryEntered - player entered the factory
			tcTutorial_m02CoversConstructed - player constructed some covers
			tcTutorial_m02HQEntered - hq entered (possibly for the second time)
			tcTutorial_m02Mission03Started - the player started mission 3 on the tutorial route
			*/

			public const string Tutorial01Started = "tcTutorial01Started";
			public const string Tutorial01SoldierPlaced = "tcTutorial01SoldierPlaced";
			public const string Tutorial01CoverPlaced = "tcTutorial01CoverPlaced";
			public const string Tutorial01Finished = "tcTutorial01Finished";
			public const string Tutorial02Started = "tcTutorial02Started";
			public const string Tutorial02SoldierPlaced = "tcTutorial02SoldierPlaced";
			public const string Tutorial02CoverPlaced = "tcTutorial02CoverPlaced";
			public const string Tutorial02BatteryDestroyed = "tcTutorial02BatteryDestroyed";
			public const string Tutorial02SoldierMoved = "tcTutorial02SoldierMoved";
			public const string Tutorial02Finished = "tcTutorial02Finished";

			public const string TutorialM01HQBuilt = "tcTutorial_m01HQBuilt";
			public const string TutorialM01BarracksBuilt = "tcTutorial_m01BarracksBuilt";
			public const string TutorialM01HQEntered = "tcTutorial_m01HQEntered";
			public const string TutorialM01NextMapClicked = "tcTutorial_m01PlayNextMapClicked";

			public const string TutorialM02CoverLabBuilt = "tcTutorial_m02CoverLabBuilt";
			public const string TutorialM02FactoryBuilt = "tcTutorial_m02FactoryBuilt";
			public const string TutorialM02FactoryEntered = "tcTutorial_m02FactoryEntered";
			public const string TutorialM02CoversConstructed = "tcTutorial_m02CoversConstructed";
			public const string TutorialM02HQEntered = "tcTutorial_m02HQEntered";
			
			public const string TutorialM02Mission03Started = "tcTutorial_m02Mission03Started";
		}

		#endregion

		private const string TAG = "GameplayEventLogger: ";

		/// <summary>
		/// Prefix for every persisted counter. For example, "GoldGained" is stored under
		/// "GameplayEventLogger/GoldGained". Renaming it starts every total again from zero.
		/// </summary>
		private const string _SaveStringRoot = "GameplayEventLogger/";

		private static GameplayEventLogger _Instance = null;

		/// <summary>
		/// Makes SendSessionStarted and SendSessionEnded alternate, so each start is paired with at
		/// most one end.
		/// </summary>
		private bool _SessionWasStarted = false;

		#region IDEVELOPER STUFF

		/// <summary>
		/// Only clients in this list receive events. A client sits in exactly one of the two lists,
		/// and OnGameplayEventLoggerClientStatusChanged moves it between them.
		/// </summary>
		protected List<GameplayEventLoggerClient> _ActiveGameplayEventLoggerClients
			= new List<GameplayEventLoggerClient>();
		protected List<GameplayEventLoggerClient> _DisabledGameplayEventLoggerClients
			= new List<GameplayEventLoggerClient>();

		#endregion

		/// <summary>
		/// Returns null before the first Awake has run, so callers that run early must check the
		/// result.
		/// </summary>
		public static GameplayEventLogger Get()
		{
			return _Instance;
		}

		protected string GetSaveStringFor(string eventString)
		{
			return _SaveStringRoot + eventString;
		}

		/// <summary>
		/// The first instance survives scene loads and subscribes to the data handlers. Any later
		/// copy destroys itself before subscribing, so each event is forwarded only once.
		/// </summary>
		private void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				// DestroyImmediate removes the duplicate within this call. The return below keeps
				// the destroyed object from registering any handlers.
				DestroyImmediate(gameObject);
				return;
			}

			// The clients must be sorted into the active list before any handler is attached,
			// because every handler iterates that list.
			InitializeGameplayClients();

			// PLAYER STATS:///////////////////////////////////////////////////

            // acquired - soft
            GameData.Get().PlayerDataHandler._OnCoinsChanged += OnCoinsValueChanged;
			GameData.Get().PlayerDataHandler._OnResourcesChanged += OnScrapValueChanged;

			// acquired - exp
			// for now the experience event only pushes the player's level! (covers both acquired and lost exp)
			GameData.Get().PlayerDataHandler._OnLevelChanged += SendPlayerLevelChanged;

			// app entered background (stopped)
			App.Get().OnAppEnterBackground += SendAppStopped;

            // MISC /////////////////////////////////////////////
            GameData.Get().ScrapyardDataHandler._OnScoutMissionStarted += OnScrapYardMissionStarted;
			GameData.Get().ScrapyardDataHandler._OnScoutMissionFinished += OnScrapMissionFinished;

			// covers
			GameData.Get().CoverBuildingDataHandler._OnStoppedCreatingCover += OnStoppedCreatingCover;

			// soldiers
			GameData.Get().HospitalDataHandler._OnSoldierStopHealing += OnSoldierStopHealing;
			GameData.Get().HospitalDataHandler.OnInstantHealByHC += OnInstantHealSoldier;
			// Every soldier handler GameData returns here is used without a null check.
			int soldierDataHandlersCount = GameData.Get().GetSoldierDataHandlersCount();

			for (int iter = 0; iter < soldierDataHandlersCount; ++iter)
			{
				SoldierDataHandlerBase soldierDataHandler = GameData.Get().GetSoldierDataHandler(iter);
				soldierDataHandler.SkillTree._OnSkillActivated += OnSoldierSkillActivated;
			}
			
			GameData.Get().HospitalDataHandler.HealingBoost._OnBoostActivated += OnSoldierHealingBoostActivated;

			// misc
			int lastStarsTotalCount = GameData.Get().MissionDatabaseHandler._MissionSets.Sum(set => set._MissionConfigurationList.Sum(mission => mission.GetPlayerStarResult()));
			GameData.Get().MissionDatabaseHandler._OnMissionStarsUpdated += (starsTotalCount) => { OnSinglePlayerMissionStarsUpdated(lastStarsTotalCount, starsTotalCount, starsTotalCount); lastStarsTotalCount = starsTotalCount; };

			// Ads
			AdsManager.Get().OnViewingAdFinished += SendAdvertViewed;

			// Soldiers
			// This second pass over the soldier handlers only adds the elite status subscription.
			for (int iter = 0; iter < soldierDataHandlersCount; ++iter)
			{
				SoldierDataHandlerBase soldierDataHandler = GameData.Get().GetSoldierDataHandler(iter);
				soldierDataHandler.SkillTree._OnEliteStatusUnlocked += SendEliteStatusPurchased;
			}

			// Emplacements
			GameData.Get().WorkshopBuildingDataHandler._OnEmplacementStartUpgrading +=
			OnEmplacementStartUpgrading;
			GameData.Get().WorkshopBuildingDataHandler._OnEmplacementFinishUpgrading +=
			OnEmplacementUpgraded;

			// Commander abilities
			GameData.Get().ArsenalBuildingDataHandler._OnAbilityStartUpgrade +=
			OnCommanderAbilityStartUpgrading;
			GameData.Get().ArsenalBuildingDataHandler._OnAbilityFinishUpgrade +=
			OnCommanderAbilityUpgraded;

			// Buildings
			int buildingHandlersCount = GameData.Get().GetBuildingDataHandlersCount();

			for (int iter = 0; iter < buildingHandlersCount; ++iter)
			{
				// Only building handlers that also implement ICoverBuildingDataHandler have their
				// cover skill tree subscribed.
				BuildingDataHandlerBase dataHandler = GameData.Get().GetBuildingDataHandler(iter);
				dataHandler._OnBuildingLevelChanged += (buildingName, newLevel, oldLevel) => OnBuildingLevelChanged(dataHandler, newLevel, oldLevel);
				dataHandler._OnBuildingUpgrading += (remainingSeconds) => OnBuildingStartUpgrading(dataHandler, dataHandler.BuildingLevel + 1);

				ICoverBuildingDataHandler iCoverBuilding = dataHandler as ICoverBuildingDataHandler;

				if (iCoverBuilding != null)
				{
					CoverDataHandlerBase coverDataHandler = iCoverBuilding.CoverDataHandler;
					coverDataHandler.SkillTree._OnSkillActivated += OnCoverSkillActivated;
				}
			}

			GameData.Get().CoverBuildingDataHandler.FactoryBoost._OnBoostActivated += OnCoverConstructionBoostActivated;
		}

		/// <summary>
		/// Re-sorts clients after any of them toggles LoggingEnabled. Both loops run backwards, so
		/// RemoveAt does not shift an entry that has not been visited yet.
		/// </summary>
		protected void OnGameplayEventLoggerClientStatusChanged()
		{
			for (int index = _DisabledGameplayEventLoggerClients.Count - 1; index >= 0; --index)
			{
				GameplayEventLoggerClient client = _DisabledGameplayEventLoggerClients[index];

				// A client moved here is enabled, so the second loop leaves it in the active list.
				if (client.LoggingEnabled)
				{
					_ActiveGameplayEventLoggerClients.AddWithoutDuplicate(client);
					_DisabledGameplayEventLoggerClients.RemoveAt(index);
				}
			}

			for (int index = _ActiveGameplayEventLoggerClients.Count - 1; index >= 0; --index)
			{
				GameplayEventLoggerClient client = _ActiveGameplayEventLoggerClients[index];

				if (!client.LoggingEnabled)
				{
					_DisabledGameplayEventLoggerClients.AddWithoutDuplicate(client);
					_ActiveGameplayEventLoggerClients.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Starts by putting every client component in the active list. The status pass at the end
		/// then moves the disabled ones out. Clients added to the GameObject after Awake are never
		/// picked up.
		/// </summary>
		private void InitializeGameplayClients()
		{
			// get the components- aka clients
			_ActiveGameplayEventLoggerClients
				= new List<GameplayEventLoggerClient>(
					gameObject.GetComponents<GameplayEventLoggerClient>()
				);

			// With no clients, events are still accepted but go nowhere.
			if (_ActiveGameplayEventLoggerClients.Count < 1)
			{
				Debug.LogWarning(TAG + "No gameplay event logger clients found!");
			}

			// set it up for status changes
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client._OnClientStatusChanged += OnGameplayEventLoggerClientStatusChanged;
			}

			OnGameplayEventLoggerClientStatusChanged();
		}

		/// <summary>
		/// Searches only active clients and returns the first one of type T. A disabled client of
		/// that type yields null, just like a missing one.
		/// </summary>
		public GameplayEventLoggerClient GetEventLogger<T>() where T : GameplayEventLoggerClient
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				if (client is T)
				{
					return client;
				}
			}

			Debug.LogWarning(TAG + "Client is not available or disabled.");

			return null;
		}

		/// <summary>
		/// Only increases are counted; spending coins sends nothing. Example: going from 100 to 250
		/// adds 150 to the stored total and reports (150, total).
		/// </summary>
		protected void OnCoinsValueChanged(int newCoinsValue, int oldCoinsValue)
		{
			if (oldCoinsValue < newCoinsValue)
			{
				int gainedAmount = newCoinsValue - oldCoinsValue;

				string eventSaveString = GetSaveStringFor("GoldGained");

				int totalGainedAmount
					= GameSaveController.Get().GetInt(eventSaveString, 0) + gainedAmount;

				// Integer addition wraps past int.MaxValue to a negative number. The total is
				// pinned at the maximum instead. For example, 2,147,483,000 + 1,000 would become
				// negative, so it is stored as 2,147,483,647.
				if (totalGainedAmount < 0)
				{
					totalGainedAmount = int.MaxValue;
				}

				GameSaveController.Get().SetInt(eventSaveString, totalGainedAmount);

				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendGoldAcquired(gainedAmount,
						totalGainedAmount);
				}
			}
		}

		/// <summary>
		/// Same accumulation as coins, applied to scrap. The max-value parameters are ignored.
		/// </summary>
		protected void OnScrapValueChanged(int newScrapValue,int oldScrapValue,int newMaxValue,int oldMaxValue)
		{
			if (oldScrapValue < newScrapValue)
			{
				int gainedAmount = newScrapValue - oldScrapValue;

				string eventSaveString = GetSaveStringFor("ScrapGained");

				int totalGainedAmount
					= GameSaveController.Get().GetInt(eventSaveString, 0) + gainedAmount;

				if (totalGainedAmount < 0)
				{
					totalGainedAmount = int.MaxValue;
				}

				GameSaveController.Get().SetInt(eventSaveString, totalGainedAmount);

				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendScrapAcquired(gainedAmount,
						totalGainedAmount);
				}
			}
		}

		/// <summary>
		/// Only completed constructions increase the persisted count. A cancelled build leaves the
		/// count unchanged and sends nothing.
		/// </summary>
		protected void OnStoppedCreatingCover(int slotIndex, CoverDataHandlerBase coverDataHandler, bool completed)
		{
			if (completed)
			{
				string eventSaveString = GetSaveStringFor("ConstructedCovers");

				// This count and the healed-soldier and vault counters below have no overflow
				// clamp, unlike the currency totals.
				int totalConstructedCoversCount
					= GameSaveController.Get().GetInt(eventSaveString, 0) + 1; // completed cover

				GameSaveController.Get().SetInt(eventSaveString, totalConstructedCoversCount);

				string coverId = coverDataHandler.GameDataTypeID;

				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendCoverConstructed(totalConstructedCoversCount, coverId);
				}
			}
		}
		
		protected void OnBuildingLevelChanged(BuildingDataHandlerBase building,
			int newBuildingLevel, int oldBuildingLevel)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendBuildingUpgraded(building,
					newBuildingLevel, oldBuildingLevel);
			}
		}

		protected void OnBuildingStartUpgrading(BuildingDataHandlerBase building,
			int newBuildingLevel)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendBuildingStartUpgrading(building,
					newBuildingLevel);
			}
		}

		protected void OnSinglePlayerMissionStarsUpdated(int oldStars, int newStars, int starsTotalCount)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSingleplayerStarsAcquired(oldStars, newStars, starsTotalCount);
			}
		}
		
		/// <summary>
		/// Counted separately from HealedSoldiers, so instant heals and completed heals each keep
		/// their own total.
		/// </summary>
		protected void OnInstantHealSoldier()
		{
			string eventSaveString = GetSaveStringFor("InstantHealedSoldiers");

			int totalHealedSoldiersCount
				= GameSaveController.Get().GetInt(eventSaveString, 0) + 1;

			GameSaveController.Get().SetInt(eventSaveString, totalHealedSoldiersCount);

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierInstantHealed(totalHealedSoldiersCount);
			}
		}

		/// <summary>
		/// Only a heal that runs to completion is counted and sent.
		/// </summary>
		protected void OnSoldierStopHealing(int slotIndex, string soldierId, bool completed)
		{
			if (completed)
			{
				string eventSaveString = GetSaveStringFor("HealedSoldiers");

				int totalHealedSoldiersCount
					= GameSaveController.Get().GetInt(eventSaveString, 0) + 1;

				GameSaveController.Get().SetInt(eventSaveString, totalHealedSoldiersCount);

				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendSoldierHealed(totalHealedSoldiersCount,
						soldierId);
				}
			}
		}

		protected void SendAppStopped()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendAppStopped();
			}
		}

		protected void SendPlayerLevelChanged(int newLevel, int oldLevel)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendPlayerLevelChanged(newLevel, oldLevel);
			}
		}

		public void SendDefenseEditorEntered()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendDefenseEditorEntered();
			}
		}

		// emplacement id for all emplacements placed current on the grid
		public void SendDefenseEditorEmplacementsUsed(string allSerializedEmplacements)
		{
			List<DefenseGrid.DefenseGridEmplacement> emplacementsList
				= DefenseGrid.DeserializeGridEmplacementsFromString(allSerializedEmplacements);

			// Must get emplacement DHB id
			foreach (DefenseGrid.DefenseGridEmplacement gridEmplacement in emplacementsList)
			{
				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendDefenseEditorEmplacementUsed(gridEmplacement._PlacementDataHandlerID);
				}
			}
		}

		public void SendDefenseEditorFindNewOpponent()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendDefenseEditorFindNewOpponent();
			}
		}

		public void SendDefenseEditorEvaluationStarted()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendDefenseEditorEvaluationStarted();
			}
		}

		public void SendDefenseEditorEvaluationEnded(MissionResult missionResult)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendDefenseEditorEvaluationEnded(missionResult);
			}
		}

		/// <summary>
		/// Only fully completed ads are reported. Every other DisplayAdResult is dropped.
		/// </summary>
		public void SendAdvertViewed(DisplayAdResult result)
		{
            if (result == DisplayAdResult.Completed)
            {
                foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
                {
                    client.SendAdvertWatched();
                }
            }
		}

		public void SendPremiumSlotPurchased()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendPremiumSlotPurchased();
			}
		}

		public void SendEliteStatusPurchased()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEliteStatusPurchased();
			}
		}

		/// <summary>
		/// Reads the mission data for the slot at the moment the event fires, so that data must
		/// still be available when the finish event is raised.
		/// </summary>
		protected void OnScrapMissionFinished(int ongoingMissionSlotIndex)
		{
			ScrapyardBuildingDataHandler.ScoutMissionData missionData
				= GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionData(ongoingMissionSlotIndex);

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendScrapyardMissionFinished((int)missionData._MissionClass);
			}
		}

		protected void OnScrapYardMissionStarted(int ongoingMissionSlotIndex)
		{
			ScrapyardBuildingDataHandler.ScoutMissionData missionData
				= GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionData(ongoingMissionSlotIndex);

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendScrapyardMissionStarted((int)missionData._MissionClass);
			}
		}

		// Mission events: these events expect the mission name passed as one of the parameters.

		public void SendMissionSuccess()
		{
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendMissionSuccess(missionName);
			}
		}

		public void SendMissionStarted()
		{
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendMissionStarted(missionName);
			}
		}

		public void SendMissionFailed()
		{
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendMissionFailed(missionName);
			}
		}

		public void SendMissionAbandoned()
		{
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendMissionAbandoned(missionName);
			}
		}

		// IAP:

		public void SendHardCurrencyAcquired(int count)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendHardCurrencyAcquired(count);
			}
		}

		public void SendHardCurrencyAcquiredInorganically(int count)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendHardCurrencyAcquiredInorganically(count);
			}
		}

		public void SendHardCurrencySpent(int count)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendHardCurrencySpent(count);
			}
		}

		// purchasedItemSKU will be a game-handled item key, or a market item id; 
		// depending on what the implementation needs
		public void SendRealMoneySpent(string purchasedItemSKU)
		{
			// An SKU without a game code is rejected before anything is sent.
			IAPManager.SKUItemData skuData = IAPManager.Get().SkuData.GetSKUItem(purchasedItemSKU);

			if (skuData._SkuGameCode.IsEmptyOrNull())
			{
				Debug.LogError(TAG + "Wrong SKU provided.");

				return;
			}

			IAPClientInterface.MarketItemInfo marketInfo =
				IAPManager.Get().GetMarketItemInfo(purchasedItemSKU);

			// When the store supplies item info, its price and currency are used.
			if (marketInfo != null)
			{
				int priceMicros = 0;
				string priceCurrencyCode = null;

				MarketItemInfoUtility.GetItemPriceAndCurrencyCode(
					marketInfo, out priceMicros, out priceCurrencyCode);

				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					client.SendRealMoneySpent(purchasedItemSKU, priceMicros, priceCurrencyCode,
						"Diamonds", skuData.FullHardCurrencyReward);
				}
			}
			else
			{
				// Without store info, the default cost is multiplied by 100 and truncated toward
				// zero by the int cast. For example, 5.00 becomes 500, reported as USD.
				foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
				{
					// USD to avoid error.
					client.SendRealMoneySpent(purchasedItemSKU,
						(int)(skuData._DefaultRealMoneyCost * 100f), "USD",
						"Diamonds", skuData.FullHardCurrencyReward);
				}
			}
		}

		/// <summary>
		/// Does nothing outside a scene with a GameplayScreen. Unit types not handled by the switch
		/// are skipped silently.
		/// </summary>
		public void SendSelectionScreenEvents()
		{
			if (GameplayScreen.Get() == null)
			{
				return;
			}

			// use the current mission name!!!
			// use the current mission name!!!
			// use the current mission name!!!
			string missionName = GetCurrentMissionName();

			List<GameplayScreen.SelectedUnit> unitNamesList
				= GameplayScreen.Get().GetNamesOfUsedUnits();

			foreach (GameplayScreen.SelectedUnit unit in unitNamesList)
			{
				switch (unit._UnitType)
				{
					case (GameplayScreen.SelectedUnitType.Soldier):
						{
							SendSoldierSelectedForCombat(unit._UnitName, missionName);
						} break;

					case (GameplayScreen.SelectedUnitType.Cover):
						{
							SendCoverSelectedForCombat(unit._UnitName, missionName);
						} break;

					case (GameplayScreen.SelectedUnitType.CommanderAbility):
						{
							SendCommanderAbilitySelectedForCombat(unit._UnitName, missionName);
						} break;
				}
			}
		}

		protected void SendSoldierSelectedForCombat(string soldierName, string missionName)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierSelectedForCombat(soldierName, missionName);
			}
		}

		protected void SendCoverSelectedForCombat(string coverName, string missionName)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCoverSelectedForCombat(coverName, missionName);
			}
		}

		protected void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCommanderAbilitySelectedForCombat(commanderAbilityName, missionName);
			}
		}

		/// <summary>
		/// Send the Soldier Deployed event. By definition this event gets sent when the Soldier is dropped in the deployment zone.
		/// This is a feature of the multiplayer combat only.
		/// Adding the method anyway, to have all events in one place.
		/// </summary>
		/// <param name="soldierName"></param>
		public void SendSoldierDeployed(string soldierName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierDeployed(soldierName, missionName);
			}
		}

		/// <summary>
		/// Send the Cover Deployed event. By definition this event gets sent when the Cover is dropped in the deployment zone.
		/// This is a feature of the multiplayer combat only.
		/// Adding the method anyway, to have all events in one place.
		/// </summary>
		/// <param name="coverName"></param>
		public void SendCoverDeployed(string coverName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCoverDeployed(coverName, missionName);
			}
		}

		/// <summary>
		/// Send the Soldier Killed event.
		/// </summary>
		/// <param name="soldierName"></param>
		public void SendSoldierKilled(string soldierName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierKilled(soldierName, missionName);
			}
		}

		/// <summary>
		/// Send the Cover Destroyed event.
		/// </summary>
		/// <param name="coverName"></param>
		public void SendCoverDestroyed(string coverName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCoverDestroyed(coverName, missionName);
			}
		}

		/// <summary>
		/// Send the Soldier Ability Used event (multiplayer only).
		/// </summary>
		/// <param name="abilityName"></param>
		public void SendSoldierAbilityUsed(string abilityName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierAbilityUsed(abilityName, missionName);
			}
		}

		/// <summary>
		/// Send the Commander Ability Used event (multiplayer only).
		/// </summary>
		/// <param name="abilityId"></param>
		public void SendCommanderAbilityUsed(string abilityId)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCommanderAbilityUsed(abilityId, missionName);
			}
		}

		/// <summary>
		/// Send the Emplacement Destroyed event.
		/// This event can be sent when the defense was destroyed but the mission itself ended either successfully
		/// or unsuccessfully.
		/// </summary>
		/// <param name="emplacementName"></param>
		public void SendEmplacementDestroyedByPrimary(string emplacementName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementDestroyedByPrimary(emplacementName, missionName);
			}
		}

		/// <summary>
		/// Send the Emplacement Destroyed event.
		/// This event can be sent when the defense was destroyed but the mission itself ended either successfully
		/// or unsuccessfully.
		/// </summary>
		/// <param name="emplacementName"></param>
		public void SendEmplacementDestroyedByPowerOutage(string emplacementName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementDestroyedByPowerOutage(emplacementName, missionName);
			}
		}

		/// <summary>
		/// Send the Emplacement Destroyed event.
		/// This event can be sent when the defense was destroyed but the mission itself ended either successfully
		/// or unsuccessfully.
		/// </summary>
		/// <param name="emplacementName"></param>
		public void SendEmplacementDestroyedBySpecialAbility(string emplacementName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementDestroyedBySpecialAbility(emplacementName, missionName);
			}
		}

		/// <summary>
		/// Send the Emplacement Destroyed event.
		/// This event can be sent when the defense was destroyed but the mission itself ended either successfully
		/// or unsuccessfully.
		/// </summary>
		/// <param name="emplacementName"></param>
		public void SendEmplacementDestroyedByCommanderAbility(string emplacementName)
		{
			// use the current mission name!!!!
			string missionName = GetCurrentMissionName();

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementDestroyedByCommanderAbility(emplacementName, missionName);
			}
		}

		public void OnEmplacementStartUpgrading(EmplacementDataHandlerBase emplacement)
		{
			string emplacementName = emplacement.EmplacementName;

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementStartUpgrading(emplacementName);
			}
		}

		public void OnEmplacementUpgraded(EmplacementDataHandlerBase emplacement)
		{
			string emplacementName = emplacement.EmplacementName;

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEmplacementUpgraded(emplacementName);
			}
		}

		public void OnCommanderAbilityStartUpgrading(CommanderAbilityDataHandler abilityHandler)
		{
			string commanderAbilityName = abilityHandler.CommanderAbilityGameDataID;

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCommanderAbilityStartUpgrading(commanderAbilityName);
			}
		}

		public void OnCommanderAbilityUpgraded(CommanderAbilityDataHandler abilityHandler)
		{
			string commanderAbilityName = abilityHandler.CommanderAbilityGameDataID;

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCommanderAbilityUpgraded(commanderAbilityName);
			}
		}
		
		public void OnSoldierSkillActivated(SkillDataHandlerBase activatedSkillDataHandler)
		{
            string skillName = activatedSkillDataHandler._SkillID;

            foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
            {
                client.SendSoldierSkillRetrained(skillName);
            }
        }

        public void OnCoverSkillActivated(SkillDataHandlerBase activatedSkillDataHandler)
        {
            string skillName = activatedSkillDataHandler._SkillID;

            foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
            {
                client.SendCoverSkillRetrained(skillName);
            }
        }

        public void OnSoldierHealingBoostActivated()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSoldierHealingBoostActivated();
			}
		}
		
		public void OnCoverConstructionBoostActivated()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendCoverConstructionBoostActivated();
			}
		}

		/// <summary>
		/// eventName is forwarded unchanged; the TUTORIALEVENTS constants are the intended values.
		/// </summary>
		public void SendTutorialEvent(string eventName)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendTutorialEvent(eventName);
			}
		}

		/// <summary>
		/// Increments the persisted counter before sending, so the first loot reports 1.
		/// </summary>
		public void SendVaultLooted()
		{
			string eventSaveString = GetSaveStringFor("VaultLootedCount");

			int count
				= GameSaveController.Get().GetInt(eventSaveString, 0) + 1;

			GameSaveController.Get().SetInt(eventSaveString, count);

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendVaultLooted(count);
			}
		}

		public void SendClaimDailyQuestReward(int userQuestId, int questDescriptionId)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendClaimDailyQuestReward(userQuestId, questDescriptionId);
			}
		}

		public void SendClaimFinalQuestReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendClaimFinalQuestReward(finalRewardIndex);
			}
		}

		public void SendEnabledDailyQuestsDoubleFinalReward()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendEnabledDailyQuestsDoubleFinalReward();
			}
		}

		public void SendUpdateDailyQuests()
		{
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendUpdateDailyQuests();
			}
		}

		/// <summary>
		/// "Important: Only to be used in the Common version of the Sending Code."
		/// </summary>
		public void SendSessionStarted()
		{
			// Send it only once per game session lifetime
			if (_SessionWasStarted)
			{
				return;
			}

			// The flag is set only after every client has been called, so it stays false if a
			// client throws.
			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSessionStarted();
			}

			_SessionWasStarted = true;
		}

		/// <summary>
		/// "Important: Only to be used in the Common version of the Sending Code."
		/// </summary>
		public void SendSessionEnded()
		{
			// Ignored unless a start was sent, so repeated end calls send a single event.
			if (!_SessionWasStarted)
			{
				return;
			}

			foreach (GameplayEventLoggerClient client in _ActiveGameplayEventLoggerClients)
			{
				client.SendSessionEnded();
			}

			_SessionWasStarted = false;
		}

		#region HELPER METHODS

		/// <summary>
		/// Returns "MISSION_" plus a name. The configured MissionID is used first. When it is
		/// missing or empty, the name falls back to "evaluation" or "multiplayer" in a multiplayer
		/// combat scene, then "militaryBase", then "unknown". For example, a regular multiplayer
		/// match gives "MISSION_multiplayer".
		/// </summary>
		protected string GetCurrentMissionName()
		{
			string missionName = null;
			MissionConfiguration currentMissionData = MissionController.Get().CurrentMissionData;

			if (currentMissionData != null)
			{
				missionName = currentMissionData.MissionID;
			}

			// checking the type of mission by other means..............

			if (missionName.IsEmptyOrNull())
			{
				if (MultiplayerCombatSceneController.Get() != null)
				{
					if (MultiplayerCombatSceneController.Get().IsEvaluationOnly)
					{
						missionName = "evaluation";
					}
					else
					{
						missionName = "multiplayer";
					}
				}
				else if (MilitaryBaseController.Get() != null)
				{
					missionName = "militaryBase";
				}
				else
				{
					missionName = "unknown";
				}
			}

			return "MISSION_" + missionName;
		}

		#endregion
	}
}
