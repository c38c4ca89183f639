/*
 * Abstract base for analytics back-ends that sit beside a GameplayEventLogger. Every gameplay,
 * economy and session event has a virtual Send method with an empty body, so a subclass overrides
 * only the events its service records, and the rest do nothing. Logging follows the component's
 * enabled state: OnEnable and OnDisable call SetClientLoggingEnabled, which stores the flag and
 * fires the per-instance status callback.
 */
using UnityEngine;
namespace Our
{
	/// <summary>
	/// Unity adds a GameplayEventLogger to the GameObject when a subclass is added, if none is
	/// there.
	/// </summary>
	[RequireComponent(typeof(GameplayEventLogger))]
	public abstract class GameplayEventLoggerClient : MonoBehaviour
	{
		private const string TAG = "GameplayEventLoggerClient: ";

		public delegate void OnClientStatusChangedDelegate();
		private static OnClientStatusChangedDelegate _OnAnyClientStatusChanged;
		/// <summary>
		/// It starts as an empty delegate so SetClientLoggingEnabled can call it without a null
		/// check. Setting this public field to null would make that call throw.
		/// </summary>
		public OnClientStatusChangedDelegate _OnClientStatusChanged = delegate() {};

		private bool _LoggingEnabled = true;
		public bool LoggingEnabled
		{
			get { return _LoggingEnabled; }
		}

		/// <summary>
		/// The callback fires on every call, even when the value does not change.
		/// </summary>
		public virtual void SetClientLoggingEnabled(bool enabled)
		{
			_LoggingEnabled = enabled;
			_OnClientStatusChanged();
		}

		/// <summary>
		/// Subclasses that override OnEnable or OnDisable must call the base method, or the logging
		/// flag stops tracking the component's enabled state.
		/// </summary>
		protected virtual void OnEnable()
		{
			SetClientLoggingEnabled(true);
		}

		protected virtual void OnDisable()
		{
			SetClientLoggingEnabled(false);
		}

		/// <summary>
		/// The empty bodies make any event a client does not override a silent no-op, so callers
		/// can broadcast every event to every client.
		/// </summary>
		public virtual void SendAppStopped()
		{}
		
		public virtual void SendPlayerLevelChanged(int newLevel, int oldLevel)
		{}
		
		/// <summary>
		/// Defense editor hooks take the emplacement name or mission result where one applies; the
		/// rest carry no data.
		/// </summary>
		public virtual void SendDefenseEditorEntered()
		{}
		public virtual void SendDefenseEditorEmplacementUsed(string emplacementName)
		{}
		public virtual void SendDefenseEditorFindNewOpponent()
		{}
		public virtual void SendDefenseEditorEvaluationStarted()
		{}
		public virtual void SendDefenseEditorEvaluationEnded(MissionResult missionResult)
		{}
		public virtual void SendAdvertWatched()
		{}
		public virtual void SendPremiumSlotPurchased()
		{}
		public virtual void SendEliteStatusPurchased()
		{}
		
		public virtual void SendScrapyardMissionStarted(int missionType)
		{}
		public virtual void SendScrapyardMissionFinished(int missionType)
		{}
		
		/// <summary>
		/// Mission lifecycle hooks are keyed only by mission name, so a client that pairs starts
		/// with outcomes must match them by that string.
		/// </summary>
		public virtual void SendMissionSuccess(string missionName)
		{}
		public virtual void SendMissionStarted(string missionName)
		{}
		public virtual void SendMissionFailed(string missionName)
		{}
		public virtual void SendMissionAbandoned(string missionName)
		{}
		
		/// <summary>
		/// Currency hooks pass the amount of the single change, not a running balance.
		/// </summary>
		public virtual void SendHardCurrencyAcquired(int count)
		{}
		public virtual void SendHardCurrencyAcquiredInorganically(int count)
		{}
		public virtual void SendHardCurrencySpent(int count)
		{}
		public virtual void SendRealMoneySpent(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount)
		{}

		/// <summary>
		/// Combat hooks pass the mission name with each unit or ability, so a client can group
		/// events per mission without tracking mission state.
		/// </summary>
		public virtual void SendSoldierSelectedForCombat(string soldierName, string missionName)
		{}
		public virtual void SendCoverSelectedForCombat(string coverName, string missionName)
		{}
		public virtual void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
		{}

		public virtual void SendSoldierDeployed(string soldierName, string missionName)
		{}
		public virtual void SendCoverDeployed(string coverName, string missionName)
		{}
		public virtual void SendSoldierKilled(string soldierName, string missionName)
		{}
		public virtual void SendCoverDestroyed(string coverName, string missionName)
		{}
		public virtual void SendSoldierAbilityUsed(string abilityName, string missionName)
		{}
		public virtual void SendCommanderAbilityUsed(string abilityId, string missionName)
		{}
		public virtual void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName)
		{}
		public virtual void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName)
		{}
		public virtual void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName)
		{}
		public virtual void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName)
		{}

		public virtual void SendTutorialEvent(string eventName)
		{}

		/// <summary>
		/// The all-time counter arrives with the event, so a client can report totals without
		/// keeping its own count.
		/// </summary>
		public virtual void SendCoverConstructed(int allTimeCoversConstructed, string coverId)
		{}

		public virtual void SendSoldierHealed(int allTimeHealedSoldiers, string soldierId)
		{}
		public virtual void SendSoldierInstantHealed(int allTimeInstantHealedSoldiers)
		{}

		/// <summary>
		/// The building handler and both levels are passed, so a client can compute the level step
		/// itself.
		/// </summary>
		public virtual void SendBuildingUpgraded(BuildingDataHandlerBase building, int newBuildingLevel, int oldBuildingLevel)
		{}
		public virtual void SendBuildingStartUpgrading(BuildingDataHandlerBase building, int newBuildingLevel)
		{}

		/// <summary>
		/// Old and new stars plus the overall total are passed, so the gain is newStars minus
		/// oldStars.
		/// </summary>
		public virtual void SendSingleplayerStarsAcquired(int oldStars, int newStars, int starsTotalCount)
		{}

		/// <summary>
		/// Both the amount gained and the all-time amount are passed in one call.
		/// </summary>
		public virtual void SendGoldAcquired(int numGoldAcquired, int numGoldAllTime)
		{}
		public virtual void SendScrapAcquired(int numScrapAcquired, int numScrapAllTime)
		{}

		public virtual void SendVaultLooted(int allTimeLootedCount)
		{}

		/// <summary>
		/// Session start and end carry no data; any timing is left to the client.
		/// </summary>
		public virtual void SendSessionStarted()
		{}
		public virtual void SendSessionEnded()
		{}
		
		public virtual void SendEmplacementStartUpgrading(string emplacementName)
		{}

		public virtual void SendEmplacementUpgraded(string emplacementName)
		{}

		public virtual void SendCommanderAbilityStartUpgrading(string commanderAbilityId)
		{}

		public virtual void SendCommanderAbilityUpgraded(string commanderAbilityId)
		{}

		public virtual void SendSoldierSkillRetrained(string skillID)
		{}

		public virtual void SendCoverSkillRetrained(string skillID)
		{}

		public virtual void SendSoldierHealingBoostActivated()
		{}

		public virtual void SendCoverConstructionBoostActivated()
		{}

		/// <summary>
		/// Both the user's quest id and the description id are passed, so a client can log either
		/// one.
		/// </summary>
		public virtual void SendClaimDailyQuestReward(int userQuestId, int questDescriptionId)
		{}

		public virtual void SendClaimFinalQuestReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
		{}

		public virtual void SendEnabledDailyQuestsDoubleFinalReward()
		{}

		public virtual void SendUpdateDailyQuests()
		{}
	}
}
