/*
 * Records gameplay events as named JSON objects, batches them in memory and sends each batch to
 * the cloud game server as one message. Each Send override builds an event through a chainable
 * builder, which hands it to SendEvent. SendEvent puts the player's current level and experience
 * first, queues the event and starts a delayed flush unless one is already scheduled. When the
 * flush runs, every queued event becomes one element of a JSON array, the array goes out as a
 * GameEvents message and the queue is cleared. An OK reply carrying a string is read for daily
 * quest data, which is passed on to the daily quests handler.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Our
{
    /// <summary>
    /// The event queue and the scheduled flush belong to each instance, so events logged through
    /// one instance are batched together.
    /// </summary>
    public class QuanolixCloudGameplayEventLoggerClient : GameplayEventLoggerClient
    {
        /// <summary>
        /// Prefix for the error messages written by OnMessageSent.
        /// </summary>
        private const string TAG = "QuanolixCloudGameplayEventLoggerClient: ";

        /// <summary>
        /// Short event names sent as gcEvN. Several Send methods share one name; for example,
        /// emplDest covers four different destroy causes.
        /// </summary>
        private const string _EventNameEmplacementDestroyed = "emplDest";
        private const string _EventNameEmplacementStartUpgrading = "emplUpg";
        private const string _EventNameEmplacementUpgraded = "emplUp";
        private const string _EventNameSoldierHealed = "soldHeal";
        private const string _EventNameCoverConstructed = "covConst";
        private const string _EventNameBuildingStartUpgrading = "buildUpg";
        private const string _EventNameBuildingUpgraded = "buildUp";
        private const string _EventNameDefenseEditorEvaluationStarted = "defEdStart";
        private const string _EventNameDefenseEditorEvaluationEnded = "defEdEnd";
        private const string _EventNameMultiplayerBattleCompleted = "mpComp";
        private const string _EventNameMissionSucceeded = "missSucc";
        private const string _EventNameCommanderAbilityStartUpgrading = "commAbUpg";
        private const string _EventNameCommanderAbilityUpgraded = "commAbUp";
        private const string _EventNameCommanderAbilityUsed = "commAbU";
        private const string _EventNameSoldierSkillRetrained = "solSkRet";
        private const string _EventNameCoverSkillRetrained = "covSkRet";
        private const string _EventNameSoldierHealingBoostActivated = "solHealBooA";
        private const string _EventNameCoverConstructionBoostActivated = "covConstBooA";
        private const string _EventNameClaimDailyQuestReward = "dqClaimRew";
        private const string _EventNameClaimFinalDailyQuestReward = "dqClaimFinRew";
        private const string _EventNameEnableDailyQuestDoubleFinalReward = "dqDoubleFinRew";
        private const string _EventNameUpdateDailyQuests = "dqUpdate";

        /// <summary>
        /// Parameter keys used inside gcEvD. SendEvent adds uLvl and uXP to every event at
        /// positions 0 and 1, so no other parameter of an event may reuse those keys.
        /// </summary>
        private const string _ParamNameUserLevel = "uLvl";
        private const string _ParamNameUserExperience = "uXP";
        private const string _ParamNameCommanderAbilityId = "commAbId";
        private const string _ParamNameCoverId = "covId";
        private const string _ParamNameEmplacementName = "emplN";
        private const string _ParamNameSoldierId = "soldId";
        private const string _ParamNameMissionResult = "missRes";
        private const string _ParamNameMissionMode = "missMod";
        private const string _ParamNameStarsOld = "strOld";
        private const string _ParamNameStarsNew = "strNew";
        private const string _ParamNameStarsTotalCount = "strCount";
        private const string _ParamNameLootedPercentage = "lootPct";
        private const string _ParamNameSoldierSkillID = "solSkID";
        private const string _ParamNameCoverSkillID = "covSkID";
        private const string _ParamNameBuildingID = "buildID";
        private const string _ParamNameBuildingNewLevel = "buildNewLvl";
        private const string _ParamNameUserQuestId = "uDQuestId";
        private const string _ParamNameQuestDescriptionId = "dqDescrIdx";
        private const string _ParamNameFinalRewardIndex = "dqFinRewIdx";

        /// <summary>
        /// Delay handed to ActionScheduler before a batch is flushed. The first event queued after
        /// a flush starts this wait, and later events join the same batch until it ends. The value
        /// comes from Unity serialization.
        /// </summary>
        [Time(TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Seconds, TimeAttribute.ValueType.Minutes)]
        [SerializeField]
        private int _TimeToSendEvents;

        /// <summary>
        /// Events waiting for the next flush, in the order they were queued. FlushEvents sends them
        /// in that order and then empties the list.
        /// </summary>
        private List<Event> _EventsToSend = new List<Event>();

        #region Nested Structs

        /// <summary>
        /// One logged event: a name plus an ordered parameter list. As a struct it is copied on
        /// assignment, but every copy shares the same parameter List, so parameters added through
        /// any copy show up in all of them.
        /// </summary>
        private struct Event
        {
            private string _EventName;
            private EventParameters _Parameters;

            public Event(string eventName)
            {
                _EventName = eventName;
                // Each Event built through this constructor gets its own empty list. A default
                // Event has no list at all.
                _Parameters = EventParameters.Create();
            }

            /// <summary>
            /// Returns a copy of the EventParameters struct. Changes made through it still reach
            /// this event, because the copy points at the same List.
            /// </summary>
            public EventParameters Parameters
            {
                get { return _Parameters; }
            }

            /// <summary>
            /// Produces {"gcEvN": name, "gcEvD": {params}}. For example, a soldHeal event queued at
            /// level 5 with 1200 XP for soldier s7 becomes {gcEvN: soldHeal, gcEvD: {uLvl: 5, uXP:
            /// 1200, soldId: s7}}.
            /// </summary>
            public JObject ToJObject()
            {
                JObject parameters = new JObject();
                IList<EventParameter> parameterList = _Parameters._Parameters;
                for(int i = 0; i < parameterList.Count; ++i)
                {
                    EventParameter param = parameterList[i];
                    // JObject rejects a second property with the same name. Parameter names must
                    // therefore be unique within one event, including the uLvl and uXP keys that
                    // SendEvent adds.
                    parameters.Add(new JProperty(param._Name, param._Value));
                }

                return new JObject(new JProperty("gcEvN", _EventName), new JProperty("gcEvD", parameters));
            }
        }

        /// <summary>
        /// Name/value pair. The value is held as object and becomes a JSON value only when
        /// ToJObject builds the property.
        /// </summary>
        private struct EventParameter
        {
            public string _Name;
            public object _Value;

            public EventParameter(string name, object value)
            {
                _Name = name;
                _Value = value;
            }
        }

        /// <summary>
        /// Wraps the parameter List so that parameters can be added in a chain. The struct itself
        /// carries only the list reference.
        /// </summary>
        private struct EventParameters
        {
            public List<EventParameter> _Parameters;

            /// <summary>
            /// Use this instead of new EventParameters(), which leaves the list null so that Add
            /// and Insert would throw.
            /// </summary>
            public static EventParameters Create()
            {
                EventParameters retVal = new EventParameters();
                retVal._Parameters = new List<EventParameter>();

                return retVal;
            }

            /// <summary>
            /// Returns a copy of itself. Chaining still works because every copy holds the same
            /// list.
            /// </summary>
            public EventParameters Add(string name, object value)
            {
                _Parameters.Add(new EventParameter(name, value));

                return this;
            }

            /// <summary>
            /// The index follows List.Insert: 0 puts the pair first and shifts the existing pairs
            /// right, and an index past Count throws.
            /// </summary>
            public EventParameters Insert(int index, string name, object value)
            {
                _Parameters.Insert(index, new EventParameter(name, value));

                return this;
            }
        }

        /// <summary>
        /// Chainable front end used by the Send overrides. NewEvent creates a builder, AddParam and
        /// InsertParam fill its event, and Send hands the event to the owner's queue.
        /// </summary>
        private struct EventParametersBuilder
        {
            private QuanolixCloudGameplayEventLoggerClient _Parent;
            private Event _Event;

            public EventParametersBuilder(QuanolixCloudGameplayEventLoggerClient parent, string eventName)
            {
                _Parent = parent;
                _Event = new Event(eventName);
            }

            public EventParametersBuilder(QuanolixCloudGameplayEventLoggerClient parent, Event ev)
            {
                _Parent = parent;
                _Event = ev;
            }

            public Event Event
            {
                get { return _Event; }
            }

            /// <summary>
            /// Returns a copy of the builder. The copy's event shares the parameter list, so every
            /// chained call lands on one event.
            /// </summary>
            public EventParametersBuilder AddParam(string name, object value)
            {
                _Event.Parameters.Add(name, value);

                return this;
            }

            public EventParametersBuilder InsertParam(int index, string name, object value)
            {
                _Event.Parameters.Insert(index, name, value);

                return this;
            }

            /// <summary>
            /// After SendEvent has queued the event, this builder's event and owner are reset, so
            /// each builder sends only once. The queued event is unaffected: the queue holds its
            /// own copy of the struct, and that copy still references the filled list.
            /// </summary>
            public void Send()
            {
                _Parent.SendEvent(_Event);

                _Event = new Event();
                _Parent = null;
            }
        }

        /// <summary>
        /// Shape of the reply to a GameEvents message. Because serialization is opt-in, only the
        /// dailyQuests field is read and any other JSON keys are ignored.
        /// </summary>
        [Serializable]
        [JsonObjectAttribute(MemberSerialization.OptIn)]
        private struct ResponseMessage
        {
            [JsonProperty("dailyQuests")]
            [SerializeField]
            public UserDailyQuestsData _DailyQuests;
        }

        #endregion

        #region DataInterface

        public override void SendAppStopped()
        {
            
        }

        public override void SendPlayerLevelChanged(int newLevel, int oldLevel)
        {
            
        }

        public override void SendDefenseEditorEntered()
        {
            
        }

        public override void SendDefenseEditorEmplacementUsed(string emplacementName)
        {
            
        }

        public override void SendDefenseEditorFindNewOpponent()
        {
            
        }

        public override void SendDefenseEditorEvaluationStarted()
        {
            // Carries no parameters of its own; only uLvl and uXP are attached.
            NewEvent(_EventNameDefenseEditorEvaluationStarted).Send();
        }

        public override void SendDefenseEditorEvaluationEnded(MissionResult missionResult)
        {
            // The MissionResult enum is sent as its integer value.
            NewEvent(_EventNameDefenseEditorEvaluationEnded).AddParam(_ParamNameMissionResult, (int)missionResult).Send();
        }

        public override void SendAdvertWatched()
        {
            
        }

        public override void SendPremiumSlotPurchased()
        {
            
        }

        public override void SendEliteStatusPurchased()
        {
            
        }

        public override void SendScrapyardMissionStarted(int missionType)
        {
            
        }

        public override void SendMissionSuccess(string missionName)
        {
            
        }

        public override void SendMissionStarted(string missionName)
        {
            
        }

        public override void SendMissionFailed(string missionName)
        {
            
        }

        public override void SendMissionAbandoned(string missionName)
        {
            
        }

        public override void SendHardCurrencyAcquired(int count)
        {
            
        }

        public override void SendHardCurrencyAcquiredInorganically(int count)
        {
            
        }

        public override void SendHardCurrencySpent(int count)
        {
            
        }

        public override void SendRealMoneySpent(string transactionName, int RCAmmount, string RCCurrencyType, string VCName, int VCAmmount)
        {
            
        }

        public override void SendSoldierSelectedForCombat(string soldierName, string missionName)
        {
        }

        public override void SendCoverSelectedForCombat(string coverName, string missionName)
        {
        }

        public override void SendCommanderAbilitySelectedForCombat(string commanderAbilityName, string missionName)
        {
        }

        public override void SendSoldierDeployed(string soldierName, string missionName)
        {
        }

        public override void SendCoverDeployed(string coverName, string missionName)
        {
        }

        public override void SendSoldierKilled(string soldierName, string missionName)
        {
        }

        public override void SendCoverDestroyed(string coverName, string missionName)
        {
        }

        public override void SendSoldierAbilityUsed(string abilityName, string missionName)
        {
        }

        public override void SendCommanderAbilityUsed(string abilityId, string missionName)
        {
            // Mission mode is read from CombatSceneController when the call is made and is sent as
            // an integer.
            NewEvent(_EventNameCommanderAbilityUsed).AddParam(_ParamNameCommanderAbilityId, abilityId).AddParam(_ParamNameMissionMode,
                    (int)CombatSceneController.GetCurrentMissionMode()).Send();
        }

        public override void SendEmplacementDestroyedByPrimary(string emplacementName, string missionName)
        {
            // The four emplacement-destroyed overrides send identical emplDest events. The server
            // sees the emplacement and the mission mode, but not which cause destroyed it.
            NewEvent(_EventNameEmplacementDestroyed).AddParam(_ParamNameEmplacementName, emplacementName).AddParam(_ParamNameMissionMode,
                    (int)CombatSceneController.GetCurrentMissionMode()).Send();
        }

        public override void SendEmplacementDestroyedByPowerOutage(string emplacementName, string missionName)
        {
            NewEvent(_EventNameEmplacementDestroyed).AddParam(_ParamNameEmplacementName, emplacementName).AddParam(_ParamNameMissionMode,
                    (int)CombatSceneController.GetCurrentMissionMode()).Send();
        }

        public override void SendEmplacementDestroyedBySpecialAbility(string emplacementName, string missionName)
        {
            NewEvent(_EventNameEmplacementDestroyed).AddParam(_ParamNameEmplacementName, emplacementName).AddParam(_ParamNameMissionMode,
                    (int)CombatSceneController.GetCurrentMissionMode()).Send();
        }

        public override void SendEmplacementDestroyedByCommanderAbility(string emplacementName, string missionName)
        {
            NewEvent(_EventNameEmplacementDestroyed).AddParam(_ParamNameEmplacementName, emplacementName).AddParam(_ParamNameMissionMode,
                    (int)CombatSceneController.GetCurrentMissionMode()).Send();
        }

        public override void SendTutorialEvent(string eventName)
        {
            
        }

        public override void SendSoldierHealed(int allTimeHealedSoldiers, string soldierId)
        {
            NewEvent(_EventNameSoldierHealed).AddParam(_ParamNameSoldierId, soldierId).Send();
        }

        public override void SendEmplacementStartUpgrading(string emplacementName)
        {
            NewEvent(_EventNameEmplacementStartUpgrading).AddParam(_ParamNameEmplacementName, emplacementName).Send();
        }

        public override void SendEmplacementUpgraded(string emplacementName)
        {
            NewEvent(_EventNameEmplacementUpgraded).AddParam(_ParamNameEmplacementName, emplacementName).Send();
        }

        public override void SendCoverConstructed(int allTimeCoversConstructed, string coverId)
        {
            NewEvent(_EventNameCoverConstructed).AddParam(_ParamNameCoverId, coverId).Send();
        }

        public override void SendBuildingStartUpgrading(BuildingDataHandlerBase building, int newBuildingLevel)
        {
            // Identifies the building by its GameDataTypeID and sends the level it is being
            // upgraded to.
            NewEvent(_EventNameBuildingStartUpgrading).AddParam(_ParamNameBuildingID, building.GameDataTypeID).AddParam(_ParamNameBuildingNewLevel, newBuildingLevel).Send();
        }

        public override void SendBuildingUpgraded(BuildingDataHandlerBase building, int newBuildingLevel,
            int oldBuildingLevel)
        {
            NewEvent(_EventNameBuildingUpgraded).AddParam(_ParamNameBuildingID, building.GameDataTypeID).AddParam(_ParamNameBuildingNewLevel, newBuildingLevel).Send();
        }

        public override void SendSingleplayerStarsAcquired(int oldStars, int newStars, int starsTotalCount)
        {
            // Star changes are logged under the missSucc event name with the old, new and total
            // star counts.
            NewEvent(_EventNameMissionSucceeded)
                .AddParam(_ParamNameStarsOld, oldStars)
                .AddParam(_ParamNameStarsNew, newStars)
                .AddParam(_ParamNameStarsTotalCount, starsTotalCount)
                .Send();
        }

        public override void SendCommanderAbilityStartUpgrading(string commanderAbilityId)
        {
            NewEvent(_EventNameCommanderAbilityStartUpgrading).AddParam(_ParamNameCommanderAbilityId, commanderAbilityId).Send();
        }

        public override void SendCommanderAbilityUpgraded(string commanderAbilityId)
        {
            NewEvent(_EventNameCommanderAbilityUpgraded).AddParam(_ParamNameCommanderAbilityId, commanderAbilityId).Send();
        }

        public override void SendSoldierSkillRetrained(string skillID)
        {
            NewEvent(_EventNameSoldierSkillRetrained).AddParam(_ParamNameSoldierSkillID, skillID).Send();
        }

        public override void SendCoverSkillRetrained(string skillID)
        {
            NewEvent(_EventNameCoverSkillRetrained).AddParam(_ParamNameCoverSkillID, skillID).Send();
        }

        public override void SendSoldierHealingBoostActivated()
        {
            NewEvent(_EventNameSoldierHealingBoostActivated).Send();
        }

        public override void SendCoverConstructionBoostActivated()
        {
            NewEvent(_EventNameCoverConstructionBoostActivated).Send();
        }

        public override void SendClaimDailyQuestReward(int userQuestId, int questDescriptionId)
        {
            NewEvent(_EventNameClaimDailyQuestReward).AddParam(_ParamNameUserQuestId, userQuestId).AddParam(_ParamNameQuestDescriptionId, questDescriptionId).Send();
        }

        public override void SendClaimFinalQuestReward(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
            // Unlike MissionResult and mission mode, this enum is passed without a cast to int.
            NewEvent(_EventNameClaimFinalDailyQuestReward).AddParam(_ParamNameFinalRewardIndex, finalRewardIndex).Send();
        }

        public override void SendEnabledDailyQuestsDoubleFinalReward()
        {
            NewEvent(_EventNameEnableDailyQuestDoubleFinalReward).Send();
        }

        public override void SendUpdateDailyQuests()
        {
            NewEvent(_EventNameUpdateDailyQuests).Send();
        }

        #endregion

        /// <summary>
        /// Adds FlushEvents to the scheduler only when it isn't already there. A burst of events
        /// therefore sets one timer rather than one per event, and the delay counts from the first
        /// event after the last flush.
        /// </summary>
        public void ScheduleFlushEvents()
        {
            ActionScheduler actionScheduler = ActionScheduler.Get();
            if(!actionScheduler.ContainsAction(FlushEvents))
            {
                actionScheduler.ScheduleAction(FlushEvents, _TimeToSendEvents);
            }
        }

        /// <summary>
        /// Does nothing when the queue is empty. Otherwise it first removes the pending scheduled
        /// call, so events queued after a direct flush start a fresh full delay instead of waiting
        /// on the old timer.
        /// </summary>
        public void FlushEvents()
        {
            if(_EventsToSend.Count > 0)
            {
                ActionScheduler.Get().RemoveAction(FlushEvents);

                // The queue is turned into JSON before it is cleared. The message therefore gets
                // its own JArray, built from the queued events in order.
                JArray eventsJson = EventsToJArray(_EventsToSend);

                CloudGameMessage message = new CloudGameMessage(CloudGameMessage.Type.GameEvents, eventsJson,
                    OnMessageSent);
                message.Send();

                // Cleared once the message has been sent off; events queued after this point go
                // into the next batch.
                _EventsToSend.Clear();
            }
        }

        /// <summary>
        /// Builds one JSON element per event and keeps the queue order.
        /// </summary>
        private static JArray EventsToJArray(IList<Event> events)
        {
            JArray jsonEvents = new JArray();
            for(int i = 0; i < events.Count; ++i)
            {
                jsonEvents.Add(events[i].ToJObject());
            }
            return jsonEvents;
        }

        /// <summary>
        /// Starting point for every logged event.
        /// </summary>
        private EventParametersBuilder NewEvent(string eventName)
        {
            return new EventParametersBuilder(this, eventName);
        }

        private void SendEvent(string eventName)
        {
            NewEvent(eventName).Send();
        }

        /// <summary>
        /// Level and experience are read from GameData when the event is queued, not when it is
        /// flushed. Both inserts reach the same list, even though eventParameters and
        /// newEvent.Parameters are separate struct copies.
        /// </summary>
        private void SendEvent(Event newEvent)
        {
            EventParameters eventParameters = newEvent.Parameters;
            // Inserting at 0 and then at 1 puts the two values first, in this order. For example,
            // an event that already holds soldId ends up as uLvl, uXP, soldId.
            eventParameters.Insert(0, _ParamNameUserLevel, GameData.Get().PlayerDataHandler.Level);
            newEvent.Parameters.Insert(1, _ParamNameUserExperience, GameData.Get().PlayerDataHandler.Experience);

            _EventsToSend.Add(newEvent);

            ScheduleFlushEvents();
        }

        /// <summary>
        /// Callback given to each GameEvents message. It receives the message type, the server
        /// return code and the reply data.
        /// </summary>
        private void OnMessageSent(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
        {
            // Only an OK reply is parsed. Any other code is logged together with the data
            // returned.
            if(code == DalviVex.GCRetCode.OK)
            {
                // Data that is not a string is ignored, even when the code is OK.
                string responseMessage = data as string;
                if(responseMessage != null)
                {
                    // JObject.Parse throws on text that isn't a JSON object. A reply without a
                    // dailyQuests key leaves _DailyQuests at its default value, and that default
                    // is still forwarded.
                    ResponseMessage response = JObject.Parse(responseMessage).ToObject<ResponseMessage>();
                    // When no daily quests handler exists, the parsed reply is dropped.
                    if(DailyQuestsServerDataHander.Get() != null)
                    {
                        DailyQuestsServerDataHander.Get().OnClientEventMessageResponse(response._DailyQuests);
                    }
                }
            }
            else
            {
                Debug.LogError(TAG + "Couldn't send event: {0}! (Back data: \"{1}\".)".Format_(code, data));
            }
        }
    }
}
