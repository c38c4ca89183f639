/*
 * Concrete tutorial flows built on TutorialFlowController. Each one decides in CheckStartCondition
 * whether to start, and several store a flag through GameSaveController so that a finished
 * tutorial deactivates its GameObject on later runs. The building-built tutorial waits until the
 * building exists, no restrictive screen is open and the base is in military-base mode, and then
 * adds a one-second delay. The per-building tutorials subscribe ScreenOpened to their building
 * screen's open event in Start and unsubscribe in OnDisable. The intro tutorial forces level
 * modifiers and unit-count ignoring while it is active.
 */
using UnityEngine;
using Our.UI;

namespace Our
{
	public abstract class TutorialFlowControllerBuildingBuilt : TutorialFlowController 
	{
		/// <summary>
		/// Seconds to wait once the building is built. It counts down by Time.deltaTime on each
		/// check where every other condition holds, and it is not reset when those conditions
		/// lapse.
		/// </summary>
		float					_DelayedStart = 1.0f;

		/// <summary>
		/// Saved flag: 0 means not yet shown, and 1 or more means finished, because
		/// OnTutorialFinished writes 1.
		/// </summary>
		int						_CachedNumInits;

        protected override void Start() 
        {
            _CachedNumInits = GameSaveController.Get().GetInt(this.GetSaveString(), 0);

            base.Start();
        }

		protected override void OnDisable()
		{
			base.OnDisable();
        }

        protected abstract bool IsBuildingBuilt();
        protected abstract string BuildingName { get; }

        /// <summary>
        /// The key includes BuildingName, so each subclass keeps its own flag; the workshop
        /// subclass, for example, uses tutorial_building_built_workshop.
        /// </summary>
        protected string GetSaveString()
        {
            return "tutorial_building_built_" + BuildingName;
        }

        protected override void OnTutorialFinished()
        {
			GameSaveController.Get().SetInt(this.GetSaveString(), 1);

			this.gameObject.SetActive(false);
		}

        protected override bool CheckStartCondition()
        {
            // Already finished, so the GameObject is turned off. A negative saved value matches
            // neither branch and never starts.
            if (_CachedNumInits >= 1)
            {
                this.gameObject.SetActive(false);
                return false;
            }

            if (_CachedNumInits == 0)
            {
                RestrictiveScreensWatcher restrictiveScreensWater = RestrictiveScreensWatcher.Get();
                if(restrictiveScreensWater != null && restrictiveScreensWater.IsRestrictiveScreenOpened)
                {
					return false;
                }

				// Only starts in the base (building) mode; with no base controller present this
				// check is skipped.
				if((MilitaryBaseController.Get() != null) && (MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.MilitaryBase))
				{
					return false;
				}

                // The countdown only advances while the building is built, so the tutorial starts
                // about one second of qualifying checks after that.
                if (this.IsBuildingBuilt())
				{
					_DelayedStart -= Time.deltaTime;
					if(_DelayedStart <= 0.0f)
					{
						return true;
					}
				}
			}

			return false;
        }
    }

    public class TutorialFlowControllerBuildingBuiltWorkshop : TutorialFlowControllerBuildingBuilt
    {
        protected override string BuildingName
        {
            get
            {
                return "workshop";
            }
        }

        protected override bool IsBuildingBuilt()
        {
            return GameData.Get().WorkshopBuildingDataHandler.IsBuildingBuilt;
        }
    }

	public class TutorialFlowControllerBuildingCover : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "cover"; }
		}

        protected override void Start()
        {
            base.Start();

            // The subscription is made only if the screen singleton exists at Start; a screen
            // created later is not hooked.
            if (BuildingScreenCover.Get() != null)
            {
                BuildingScreenCover.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenCover.Get() != null)
            {
                BuildingScreenCover.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	/// <summary>
	/// Follows the same open-event pattern as the cover tutorial, for the headquarters screen.
	/// </summary>
	public class TutorialFlowControllerBuildingHQ : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "headquarters"; }
		}

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenHeadquarters.Get() != null)
            {
                BuildingScreenHeadquarters.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenHeadquarters.Get() != null)
            {
                BuildingScreenHeadquarters.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	/// <summary>
	/// Same open-event pattern, for the hospital screen.
	/// </summary>
	public class TutorialFlowControllerBuildingHospital : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "hospital"; }
		}

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenHospital.Get() != null)
            {
                BuildingScreenHospital.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenHospital.Get() != null)
            {
                BuildingScreenHospital.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	/// <summary>
	/// Same open-event pattern, for the rifleman screen singleton BuildingScreenRiffleman.
	/// </summary>
	public class TutorialFlowControllerBuildingRifleman : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "rifleman"; }
		}

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenRiffleman.Get() != null)
            {
                BuildingScreenRiffleman.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenRiffleman.Get() != null)
            {
                BuildingScreenRiffleman.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	/// <summary>
	/// Same open-event pattern, for the scrapyard screen.
	/// </summary>
	public class TutorialFlowControllerBuildingScrapyard : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "scrapyard"; }
		}

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenScrapyard.Get() != null)
            {
                BuildingScreenScrapyard.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenScrapyard.Get() != null)
            {
                BuildingScreenScrapyard.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	/// <summary>
	/// Same open-event pattern, for the workshop screen. This is separate from
	/// TutorialFlowControllerBuildingBuiltWorkshop, which keys on whether the building is built.
	/// </summary>
	public class TutorialFlowControllerBuildingWorkshop : TutorialFlowControllerBuilding
	{
		protected override string _BuildingName
		{
			get { return "workshop"; }
		}

        protected override void Start()
        {
            base.Start();

            if (BuildingScreenWorkshop.Get() != null)
            {
                BuildingScreenWorkshop.Get()._OnScreenOpened += this.ScreenOpened;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BuildingScreenWorkshop.Get() != null)
            {
                BuildingScreenWorkshop.Get()._OnScreenOpened -= this.ScreenOpened;
            }
        }
    }

	public class TutorialFlowControllerIntroTutorial : TutorialFlowController
	{
        /// <summary>
        /// The modifiers are set before base.OnEnable, so they are already in effect when the base
        /// enable logic runs; OnDisable resets them to 0.
        /// </summary>
        protected override void OnEnable()
        {
            GameData.Get().Cover1x1DataHandler.LevelModifier = 1;
            GameData.Get().Cover1x2DataHandler.LevelModifier = 1;
            GameData.Get().RiflemanDataHandler.LevelModifier = 1;

            base.OnEnable();
        }

        protected override void Start()
        {
            base.Start();

			// Turned back off in FinishTutorial, before the base finish logic runs.
			GameplayScreen.Get().IgnoreAvailableUnitsCount(true);
		}

		protected override void FinishTutorial()
		{
			GameplayScreen.Get().IgnoreAvailableUnitsCount(false);

			base.FinishTutorial();
        }

		protected override void OnDisable()
        {
            base.OnDisable();

            // Reset after base.OnDisable whether or not the tutorial finished.
            GameData.Get().Cover1x1DataHandler.LevelModifier = 0;
            GameData.Get().Cover1x2DataHandler.LevelModifier = 0;
            GameData.Get().RiflemanDataHandler.LevelModifier = 0;
        }
    }

	public class TutorialFlowControllerMilitaryBase : TutorialFlowController
	{
		int _CachedNumInits;

		/// <summary>
		/// Counts this run: a stored 0 becomes 1, so the tutorial may start. Once
		/// OnTutorialFinished stores 2, the next Awake yields 3 and the object deactivates. The
		/// incremented value is not saved, so an unfinished tutorial starts again on the next run.
		/// </summary>
		void Awake()
		{
			_CachedNumInits = GameSaveController.Get().GetInt("tutorial_military_base_inits", 0);
			++_CachedNumInits;
		}

		protected override void OnTutorialFinished()
		{
			GameSaveController.Get().SetInt("tutorial_military_base_inits", 2);

			this.gameObject.SetActive(false);
		}

		protected override bool CheckStartCondition()
		{
			if(_CachedNumInits > 1)
			{
				this.gameObject.SetActive(false);
				return false;
			}

			return true;
		}
	}

	public class TutorialFlowControllerPostMissionStory : TutorialFlowController
    {
        [Tooltip("ID of a mission after which this story starts.")]
        [SerializeField]
        protected string _MissionID;

        [Tooltip("Minimum number of stars which must be acquired from the mission to start.")]
        [SerializeField]
        protected int _RequiredStarsResult = 1;

        /// <summary>
        /// Loaded in Start. The value 2 is stored after finishing, and any value of 1 or more
        /// blocks starting.
        /// </summary>
        int _CachedNumInits;

        protected override void Start()
        {
            base.Start();

            _CachedNumInits = GameSaveController.Get().GetInt(GetSaveID(), 0);
        }

        string GetSaveID()
        {
            return "tutorial_story_" + _MissionID;
        }

        protected override void OnTutorialFinished()
        {
            GameSaveController.Get().SetInt(GetSaveID(), 2);

            this.gameObject.SetActive(false);
        }

        protected override bool CheckStartCondition()
        {
            // All three conditions must hold. Otherwise the GameObject is deactivated right away
            // instead of waiting for the conditions to be met later.
            if ((GameData.Get().MissionDatabaseHandler.LastPlayedMissionID == _MissionID)
                && (_CachedNumInits < 1)
                && (this.GetLastMissionStarsResult() >= _RequiredStarsResult))
            {
                return true;
            }

            this.gameObject.SetActive(false);

            return false;
        }

        int GetLastMissionStarsResult()
        {
            MissionConfiguration mission = GameData.Get().MissionDatabaseHandler.FindLastPlayedMissionData();
            // Reached only after the mission ID comparison has succeeded, because && stops at the
            // first false condition.
            return mission.GetPlayerStarResult();
        }
    }
}
