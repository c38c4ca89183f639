/*
 * Connects gameplay events to achievement tiers and runs as a single instance that survives scene
 * loads. Awake keeps the first instance and builds a lookup from achievement type to its
 * collection. Start subscribes the reward handler to the manager and, for each configured
 * collection type, attaches a handler to the matching game-data event. Each handler turns the
 * event into a count and passes it to that type's collection through TryToApplyAchievement, which
 * unlocks at most one tier per call. AchievementManager and GameData must already return their
 * instances when Start runs.
 */
using System;
using UnityEngine;

namespace Our
{
    public class AchievementApplier : MonoBehaviour
    {
        private const string TAG = "AchievementApplier: ";
        private static AchievementApplier _instance;

        /// <summary>
        /// Initialize reads this object's Achievements map, so the map must be assigned in the
        /// inspector before Awake runs.
        /// </summary>
        [SerializeField]
        protected UnlockAchievementCollection AchievementMAP = new UnlockAchievementCollection();

        public static AchievementApplier Get()
        {
            return _instance;
        }
        void Awake()
        {
            // A duplicate returns before Initialize. Without that return, its lookup would be
            // filled too.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                Debug.LogError("AchievementApplier: Object already exists");
                Destroy(this.gameObject);
                return;
            }

            AchievementMAP.Initialize();
        }

        /// <summary>
        /// The loop attaches handlers once per collection entry. Types whose case only breaks react
        /// to no event here.
        /// </summary>
        void Start()
        {
            AchievementMAP.RegisterEventHandler();
            foreach (var i in AchievementMAP.Achievements.achievementsCollection)
            {
                switch (i.type)
                {
                    case AchievementType.Defender:
                        break;
                    case AchievementType.DemolitionDerby:
                        break;
                    case AchievementType.Domination:
                        // Star updates feed the Domination tier check directly; see
                        // OnMissionStarsUpdatedDomination.
                        GameData.Get().MissionDatabaseHandler._OnMissionStarsUpdated += OnMissionStarsUpdatedDomination;
                        break;
                    case AchievementType.EMP:
                        break;
                    case AchievementType.Explorer:
                        break;
                    case AchievementType.FieldMedic:
                        // FieldMedic and RescueOperation both listen to the same healing event.
                        // Each one checks its own collection, so one healing can unlock a tier in
                        // each.
                        GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealingMedic;
                        break;
                    case AchievementType.JuniorMechanic:
                        GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCoverJunior;
                        break;
                    case AchievementType.JunkyardDiver:
                        break;
                    case AchievementType.LootHoarder:
                        break;
                    case AchievementType.MasterEngineer:
                        GameData.Get().CoverBuildingDataHandler._OnFinishedCreatingCover += OnFinishedCreatingCoverEngineer;
                        break;
                    case AchievementType.MasterOfArms:
                        break;
                    case AchievementType.NoTimeToWaste:
                        GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealingRate;
                        break;
                    case AchievementType.OperationConqueror:
                        GameData.Get().HeadquartersBuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;
                        break;
                    case AchievementType.PennyPicker:
                        break;
                    case AchievementType.PowerOutage:
                        break;
                    case AchievementType.RescueOperation:
                        GameData.Get().HospitalDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealingRescue;
                        break;
                    case AchievementType.ScrapCollector:
                        break;
                    case AchievementType.TreasureKeeper:
                        break;
                    case AchievementType.Warmonger:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The reported star count is used as is. For example, 12 stars unlocks the first
        /// not-yet-unlocked Domination tier whose QualificationCount, after any dependsOn offset,
        /// is 12 or less.
        /// </summary>
        private void OnMissionStarsUpdatedDomination(int starsCount)
        {
            var achievementQualificationCount = starsCount;
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.Domination).Value.TryToApplyAchievement(achievementQualificationCount);
        }

        /// <summary>
        /// Subscribed for NoTimeToWaste but does nothing, so healing never advances that
        /// achievement.
        /// </summary>
        private void OnSoldierFinishedHealingRate(int bedIndex, string soldierGameDataTypeID)
        {
        }

        /// <summary>
        /// Only the new level counts, and buildingName is not checked. A change from level 2 to 3
        /// passes 3 to the OperationConqueror collection.
        /// </summary>
        private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
        {
            int achievementQualificationCount = newBuildingLevel;
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.OperationConqueror).Value.TryToApplyAchievement(achievementQualificationCount);
        }
        /// <summary>
        /// The count is the hospital's total of healed soldiers, recomputed on each event, not the
        /// soldier in this bed.
        /// </summary>
        private void OnSoldierFinishedHealingRescue(int bedIndex, string soldierGameDataTypeID)
        {
            int achievementQualificationCount = GameData.Get().HospitalDataHandler.CalcHealedSoldiersCount();
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.RescueOperation).Value.TryToApplyAchievement(achievementQualificationCount);
        }

        private void OnSoldierFinishedHealingMedic(int bedIndex, string soldierGameDataTypeID)
        {
            int achievementQualificationCount = GameData.Get().HospitalDataHandler.CalcHealedSoldiersCount();
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.FieldMedic).Value.TryToApplyAchievement(achievementQualificationCount);
        }
        /// <summary>
        /// The count comes from the handler that raised the event. Junior and Engineer receive the
        /// same number but compare it against different tier tables.
        /// </summary>
        private void OnFinishedCreatingCoverJunior(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            var achievementQualificationCount = coverDataHandler.GetCreatedCoversCount();
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.JuniorMechanic).Value.TryToApplyAchievement(achievementQualificationCount);
        }

        private void OnFinishedCreatingCoverEngineer(int slotIndex, CoverDataHandlerBase coverDataHandler)
        {
            var achievementQualificationCount = coverDataHandler.GetCreatedCoversCount();
            AchievementMAP.CollectionDic.Find(x => x.Key == AchievementType.MasterEngineer).Value.TryToApplyAchievement(achievementQualificationCount);
        }

        /// <summary>
        /// Only the reward subscription on the manager is removed here.
        /// </summary>
        void OnDestroy()
        {
            AchievementMAP.UnRegisterEventHandler();
        }
    }
}
