/*
 * Turns game events into named analytics events, either by subscribing to game data, app and ads
 * events or through public Send methods. Every event goes through AnalyticsController, which adds
 * the player's level and XP and drops the event while the analytics SDK is not initialised. Combat
 * and selection events pair a unit or emplacement name with a mission label from
 * GetCurrentMissionName. The instance is kept in a static field only, with no DontDestroyOnLoad,
 * so it lives as long as its scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Our.UI;

namespace Our
{
	public class AnalyticsEventSender : MonoBehaviour 
	{
		private const string TAG = "AnalyticsEventSender: ";

		private static AnalyticsEventSender _Instance = null; 

		public static AnalyticsEventSender Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Uses Start rather than Awake, so the GameData, App and AdsManager singletons it
		/// subscribes to must already be non-null at that point. A duplicate returns before
		/// subscribing, so each handler is registered only once.
		/// </summary>
		void Start ()
		{
			if (_Instance == null) 
			{
				_Instance = this;
			} 
			else
			{
				Debug.Log("AnalyticsEventSender: Object alredy exists in scene. Destroying duplicate: "+gameObject.name);
				DestroyImmediate(gameObject);
				
				return;
			}
			
			GameData.Get().PlayerDataHandler._OnLevelChanged 	+= SendPlayerLevelChanged;
			App.Get().OnAppEnterBackground						+= SendAppStopped;
			GameData.Get().ScrapyardDataHandler._OnScoutMissionStarted += OnScrapYardMissionStarted;

			AdsManager.Get().OnStartViewingAd					+= SendAdvertViewed;

			// Each soldier data handler has its own skill tree, so the elite-status handler is
			// added to every one of them.
			for(int i = 0; i < GameData.Get().GetSoldierDataHandlersCount(); i++)
			{
				SoldierDataHandlerBase soldierData = GameData.Get().GetSoldierDataHandler (i);

				soldierData.SkillTree._OnEliteStatusUnlocked += SendEliteStatusPurchased;
			}

		}
		
		/// <summary>
		/// Only the new level is sent. For example, a change from 4 to 5 records tcLevelUp with 5.
		/// </summary>
		private void SendPlayerLevelChanged(int newLevel, int oldLevel)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcLevelUp", "tcParamNewLevelUp", newLevel);
		}
		
		/// <summary>
		/// The stop event is recorded before the upload is forced, so it is already queued when the
		/// upload starts.
		/// </summary>
		private void SendAppStopped()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcGameStopped");
			AnalyticsController.Get().ForceUpload();
		}

		public void SendDefenseEditorEntered()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcDefenseEditorEntered");
		}
		
		/// <summary>
		/// Sends one event per deserialized emplacement. Repeated emplacements send repeated
		/// events, and an empty grid sends nothing.
		/// </summary>
		public void SendDefenseEditorEmplacementsUsed(string allSerializedEmplacements)
		{
			List<DefenseGrid.DefenseGridEmplacement> emplacements = DefenseGrid.DeserializeGridEmplacementsFromString(allSerializedEmplacements);
				
			foreach(DefenseGrid.DefenseGridEmplacement emplacement in emplacements)
				SendDefenseEditorEmplacementUsed(emplacement._PlacementDataHandlerID);
		}
		
		protected void SendDefenseEditorEmplacementUsed(string emplacementName)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcDefenseEditorEmplacementUsed", "tcParamEmplacementName", emplacementName);
		}
		
		public void SendDefenseEditorFindNewOpponent()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcDefenseEditorFindNewOpponent");
		}
		
		public void SendDefenseEditorEvaluationStarted()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcDefenseEditorEvaluationStarted");
		}

		public void SendAdvertViewed()
		{
			AnalyticsController.Get().SendSimpleEvent("tcAdvertViewed");
		}

		public void SendPremiumSlotPurchased()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcPremiumSlotPurchased");
		}
		
		public void SendEliteStatusPurchased()
		{
			AnalyticsController.Get ().SendSimpleEvent("tcEliteStatusPurchased");
		}

		/// <summary>
		/// Looks up the mission in the given ongoing slot and reports its class as the enum's
		/// integer value.
		/// </summary>
		private void OnScrapYardMissionStarted(int ongoingMissionSlotIndex)
		{
			var missionData = GameData.Get().ScrapyardDataHandler.GetOngoingScoutMissionData(ongoingMissionSlotIndex);

			SendScrapyardMissionStarted((int)missionData._MissionClass);
		}

		public void SendScrapyardMissionStarted(int missionType)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcScrapyardMissionStarted", "tcParamScrapyardMissionType", missionType);
		}
		
		public void SendMissionSuccess ()
		{
			AnalyticsController.Get().SendSingleParameterEvent ("tcMissionSucceeded", "tcParamMissionResultName", GetCurrentMissionName ());
		}
		
		public void SendMissionStarted()
		{
			AnalyticsController.Get().SendSingleParameterEvent ("tcMissionStarted", "tcParamMissionResultName", GetCurrentMissionName ());
		}
		
		public void SendMissionFailed ()
		{
			AnalyticsController.Get().SendSingleParameterEvent ("tcMissionFailed", "tcParamMissionResultName", GetCurrentMissionName ());
		}
		
		public void SendMissionAbandoned ()
		{
			AnalyticsController.Get().SendSingleParameterEvent ("tcMissionAbandoned", "tcParamMissionResultName", GetCurrentMissionName ());
		}
		
		public void SendHardCurrencyAcquired(int count)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcHardCurrencyGain", "tcParamHardCurrencyCount", count);
		}

		public void SendHardCurrencyAcquiredInorganically(int count)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcHardCurrencyInorganicGain", "tcParamHardCurrencyCount", count);
		}
		
		public void SendHardCurrencySpent(int count)
		{
			AnalyticsController.Get().SendSingleParameterEvent("tcHardCurrencySpent", "tcParamHardCurrencyCount", count);
		}	
		
		//Events - Selection Screen
		public void SendSelectionScreenEvents()
		{		
			if(GameplayScreen.Get() == null)
				return;
				
			foreach(GameplayScreen.SelectedUnit unit in GameplayScreen.Get().GetNamesOfUsedUnits())
			{
				switch(unit._UnitType)
				{
					case GameplayScreen.SelectedUnitType.Soldier:
						SendSoldierSelectedForCombat(unit._UnitName);	
					break;
					case GameplayScreen.SelectedUnitType.Cover:
						SendCoverSelectedForCombat(unit._UnitName);
					break;
					case GameplayScreen.SelectedUnitType.CommanderAbility:
						SendCommanderAbilitySelectedForCombat(unit._UnitName);
					break;
				}
			}
			
		}
		
		protected void SendSoldierSelectedForCombat(string soldierName)
		{
			// The two arrays are matched by index, name to first key and mission label to second.
			// The string array is passed where object[] is expected through array covariance.
			AnalyticsController.Get().SendMultiParameterEvent("tcSoldierSelectedForMission", 
				new []{"tcParamSoldierName", "tcParamMissionID"}, 
				new[] {soldierName, GetCurrentMissionName()});
		}
		
		protected void SendCoverSelectedForCombat(string coverName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcCoverSelectedForMission", 
				new []{"tcParamCoverName", "tcParamMissionID"}, 
				new[] {coverName, GetCurrentMissionName()});	
		}
		
		protected void SendCommanderAbilitySelectedForCombat(string commanderAbilityName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcCommanderAbilitySelectedForMission", 
				new []{"tcParamCommanderAbilityName", "tcParamMissionID"}, 
				new[] {commanderAbilityName, GetCurrentMissionName()});
		}
		//--------------
		
		//Events - Combat
		public void SendSoldierDeployed(string soldierName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcSoldierDeployed", 
				new []{"tcParamSoldierName", "tcParamMissionID"}, 
				new[] {soldierName, GetCurrentMissionName()});
		}
		
		public void SendCoverDeployed(string coverName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcCoverDeployed", 
				new []{"tcParamCoverName", "tcParamMissionID"}, 
				new[] {coverName, GetCurrentMissionName()});
		}

		public void SendSoldierKilled(string soldierName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcSoldierKilled", 
				new []{"tcParamSoldierName", "tcParamMissionID"}, 
				new[] {soldierName, GetCurrentMissionName()});
		}

		public void SendCoverDestroyed(string coverName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcCoverDestroyed", 
				new []{"tcParamCoverName", "tcParamMissionID"}, 
				new[] {coverName, GetCurrentMissionName()});	
		}
		
		public void SendSoldierAbilityUsed(string abilityName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcSoldierAbilityUsed", 
				new []{"tcParamAbilityName", "tcParamMissionID"}, 
				new[] {abilityName, GetCurrentMissionName()});	
		}

		public void SendCommanderAbilityUsed(string abilityName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcCommanderAbilityUsed", 
				new []{"tcParamCommanderAbilityName", "tcParamMissionID"}, 
				new[] {abilityName, GetCurrentMissionName()});	
		}
		
		public void SendEmplacementDestroyedByPrimary(string emplacementName)
		{	
			AnalyticsController.Get().SendMultiParameterEvent("tcEmplacementDestroyedByPrimaryAttack", 
				new []{"tcParamEmplacementName", "tcParamMissionID"}, 
				new[] {emplacementName, GetCurrentMissionName()});	
		}

		public void SendEmplacementDestroyedByPowerOutage(string emplacementName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcEmplacementDestroyedByNoPower", 
				new []{"tcParamEmplacementName", "tcParamMissionID"}, 
				new[] {emplacementName, GetCurrentMissionName()});
		}
		
		public void SendEmplacementDestroyedBySpecialAbility(string emplacementName)
		{
			AnalyticsController.Get().SendMultiParameterEvent("tcEmplacementDestroyedBySpecialAbility", 
				new []{"tcParamEmplacementName", "tcParamMissionID"}, 
				new[] {emplacementName, GetCurrentMissionName()});
		}
		
		public void SendEmplacementDestroyedByCommanderAbility(string emplacementName)
		{			
			AnalyticsController.Get().SendMultiParameterEvent("tcEmplacementDestroyedByCommanderAbility", 
				new []{"tcParamEmplacementName", "tcParamMissionID"}, 
				new[] {emplacementName, GetCurrentMissionName()});
		}
		
		/// <summary>
		/// A mission ID from the current mission data wins. Otherwise the scene controller that
		/// exists picks the label, with multiplayer checked before the military base. For example,
		/// a mission ID "1.1" gives "MISSION_1.1", and an evaluation-only multiplayer scene with no
		/// mission gives "MISSION_evaluation".
		/// </summary>
		protected string GetCurrentMissionName()
		{
			string missionID = null;
			
			// Reads CurrentMissionData again below instead of using data, which returns the same
			// property.
			MissionConfiguration data = MissionController.Get ().CurrentMissionData;
			
			if(data != null)
				missionID = MissionController.Get().CurrentMissionData.MissionID;
			
			if(missionID.IsEmptyOrNull())
			{
				if(MultiplayerCombatSceneController.Get() != null)
				{
					if(MultiplayerCombatSceneController.Get ().IsEvaluationOnly)
						missionID = "evaluation";
					else
						missionID = "multiplayer";
				}
				else if(MilitaryBaseController.Get() != null)
				{
					missionID = "militaryBase";
				}
				else
				{
					missionID = "unknown";
				}
			}
			
			// The prefix is added in every branch, so even the fallback becomes "MISSION_unknown".
			return "MISSION_" + missionID;
		}
		//--------------
	}
}
