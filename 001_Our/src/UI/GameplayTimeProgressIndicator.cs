/*
 * Drives a combat HUD widget that shows the mission time, a fill-based progress bar and three star
 * animators. Awake resolves the child components by ID through NewRequiredComponentsWithID and
 * binds each animator controller to its Animator. Start then picks a mode based on whether the
 * scene controller is a MultiplayerCombatSceneController, sets the initial star states and stores
 * the matching per-frame method in _Update. Singleplayer derives time, progress and stars from the
 * current MissionConfiguration, while multiplayer shows the timed objective's remaining time with
 * every star hidden. _CurrentStarCount is shared between Start and SetStarCount, so that gain and
 * lose triggers fire only for stars whose state changes.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GameplayTimeProgressIndicator : MonoBehaviour
	{
        private const string TAG = "GameplayTimeProgressIndicator: ";

        private const bool CheckForComponentsWithIDErrors = true;
        private const bool CheckForErrors = true;

        /// <summary>
        /// Holds the animator parameters for one star, and RegisterProperties hands all five to the
        /// base class. Three instances exist, one per star.
        /// </summary>
        [Serializable]
        private class StarAnimatorController : GUIAnimatorControllerBase
        {
            //-------------------------------------------------------------------

            public GUIAnimatorBoolProperty _DisplayStar = new GUIAnimatorBoolProperty("display_star");
            public GUIAnimatorBoolProperty _HideStar = new GUIAnimatorBoolProperty("hide_star");
            public GUIAnimatorTriggerProperty _GainStar = new GUIAnimatorTriggerProperty("gain_star");
            public GUIAnimatorTriggerProperty _LoseStar = new GUIAnimatorTriggerProperty("lose_star");
            public GUIAnimatorBoolProperty _StarCountdown = new GUIAnimatorBoolProperty("star_countdown");

            //-------------------------------------------------------------------

            protected override void RegisterProperties()
            {
                AddProperty(_DisplayStar);
                AddProperty(_HideStar);
                AddProperty(_GainStar);
                AddProperty(_LoseStar);
                AddProperty(_StarCountdown);
            }
        }

        /// <summary>
        /// Carries only the multiplayer flag, which Start sets once.
        /// </summary>
        [Serializable]
        private class IndicatorAnimatorController : GUIAnimatorControllerBase
        {
            //-------------------------------------------------------------------

            public GUIAnimatorBoolProperty _IsMultiplayer = new GUIAnimatorBoolProperty("is_multiplayer");

            //-------------------------------------------------------------------

            protected override void RegisterProperties()
            {
                AddProperty(_IsMultiplayer);
            }
        }

        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _IndicatorAnimatorComponentID = "indicator_animator";

        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        protected string _ProgressIndicatorImageComponentID = "progress_indicator_image";

        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _TimeTextComponentID = "time_text";

        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _FirstStarAnimatorComponentID = "first_star_animator";

        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _SecondStarAnimatorComponentID = "second_star_animator";

        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _ThirdStarAnimatorComponentID = "third_star_animator";


        /// <summary>
        /// Threshold for a star's countdown flag: with the 15 s default, 12 s left before losing
        /// the star turns the flag on, while 20 s left keeps it off.
        /// </summary>
        [SerializeField, Time]
        private float _RemainingTimeToStartCountdown = 15.0f;
        [SerializeField]
        private IndicatorAnimatorController _IndicatorAnimatorController = new IndicatorAnimatorController();
        [SerializeField]
        private StarAnimatorController _FirstStarAnimatorController = new StarAnimatorController();
        [SerializeField]
        private StarAnimatorController _SecondStarAnimatorController = new StarAnimatorController();
        [SerializeField]
        private StarAnimatorController _ThirdStarAnimatorController = new StarAnimatorController();


        /// <summary>
        /// Looks up the component on first access, or adds it if absent, and caches it for later
        /// calls.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get 
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        //------------------------------------------------------------------------

        private Animator _IndicatorAnimator = null;
        private Image _ProgressIndicatorImage = null;
        private Text _TimeText = null;
        private Animator _FirstStarAnimator = null;
        private Animator _SecondStarAnimator = null;
        private Animator _ThirdStarAnimator = null;

        //------------------------------------------------------------------------

        private NewRequiredComponentsWithID _NewComponentsWithID = null;
        /// <summary>
        /// Stays null until Start chooses a mode, so Update does nothing before then.
        /// </summary>
        private Action _Update = null;
        /// <summary>
        /// Number of stars currently shown. Start seeds it to match the initial animator states, so
        /// SetStarCount fires triggers only for real changes.
        /// </summary>
        private int _CurrentStarCount = 0;
        /// <summary>
        /// Index 0 is the first star. The loops here assume exactly three entries.
        /// </summary>
        private StarAnimatorController[] _StarAnimatorControllers = null;
        /// <summary>
        /// Assigned only in singleplayer, where UpdateSingleplayer reads it every frame.
        /// </summary>
        private MissionConfiguration _CurrentMissionData = null;

        //------------------------------------------------------------------------

        private void UpdateComponentsWithID()
        {
            _IndicatorAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_IndicatorAnimatorComponentID);
            _ProgressIndicatorImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ProgressIndicatorImageComponentID);
            _TimeText = NewComponentsWithID.GetRegisteredComponent<Text>(_TimeTextComponentID);
            _FirstStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_FirstStarAnimatorComponentID);
            _SecondStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_SecondStarAnimatorComponentID);
            _ThirdStarAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_ThirdStarAnimatorComponentID);
        }

        //------------------------------------------------------------------------

        protected void Awake()
        {
            // Must run before the Initialize calls below so each controller receives the resolved
            // Animator.
            UpdateComponentsWithID();

            _StarAnimatorControllers = new StarAnimatorController[]
            {
                _FirstStarAnimatorController,
                _SecondStarAnimatorController,
                _ThirdStarAnimatorController
            };

            _IndicatorAnimatorController.Initialize(_IndicatorAnimator);
            _FirstStarAnimatorController.Initialize(_FirstStarAnimator);
            _SecondStarAnimatorController.Initialize(_SecondStarAnimator);
            _ThirdStarAnimatorController.Initialize(_ThirdStarAnimator);
        }

        protected void Start()
        {
            CombatSceneController combatSceneController = CombatSceneController.Get();
            MultiplayerCombatSceneController multiplayerCombatSceneController = combatSceneController as MultiplayerCombatSceneController;

            // The as-cast yields null for any other controller type, or when Get returns null, and
            // both cases take the singleplayer branch.
            if (multiplayerCombatSceneController != null)
            {
                _IndicatorAnimatorController._IsMultiplayer.SetValue(true);

                // All stars start hidden in multiplayer, so the count is 0 to match.
                _CurrentStarCount = 0;

                for (int starIndex = 0; starIndex < 3; ++starIndex)
                {
                    _StarAnimatorControllers[starIndex]._HideStar.SetValue(true);
                }

                _Update = UpdateMultiplayer;
            }
            else
            {
                _IndicatorAnimatorController._IsMultiplayer.SetValue(false);

                // Singleplayer starts with all three stars displayed, so losing one later fires
                // its lose trigger.
                _CurrentStarCount = 3;

                for (int starIndex = 0; starIndex < 3; ++starIndex)
                {
                    _StarAnimatorControllers[starIndex]._DisplayStar.SetValue(true);
                }

                _CurrentMissionData = MissionController.Get().CurrentMissionData;

                _Update = UpdateSingleplayer;
            }
        }

        //------------------------------------------------------------------------

        protected void Update()
        {
            if (_Update != null)
            {
                _Update();
            }
        }

        protected void UpdateSingleplayer()
        {
            CombatSceneController combatSceneController = CombatSceneController.Get();
            float currentTimeSeconds = combatSceneController.GetCurrentMissionTimeSeconds();

            //Update time UI
            SetMissionTime(currentTimeSeconds);

            //Update progress UI
            if (_CurrentMissionData.AllwaysGainAllObjectives)
            {
                SetProgress(1.0f);
            }
            else
            {
                // Progress drains as time passes: with TimeForFirstObjective 60 and 15 s elapsed,
                // the fill is 1 - 0.25 = 0.75, and past 60 s it clamps to 0.
                SetProgress(Mathf.Clamp01(1.0f - currentTimeSeconds / _CurrentMissionData.TimeForFirstObjective));
            }

            //Update star count UI
            SetStarCount(_CurrentMissionData.CalcStarCountForTime(currentTimeSeconds));
            // The countdown targets the highest star still held, index count - 1. With 3 stars
            // that is index 2, and with 0 stars index -1 matches no star, so every flag clears.
            IndicateStarCountdown(_CurrentStarCount - 1, _CurrentMissionData.CalcTimeToLoseNextStar(currentTimeSeconds));
        }

        protected void UpdateMultiplayer()
        {
            //Update time UI
            SetMissionTime(TimedObjective.Get().RemainingTime);

            //Do not display progress
            SetProgress(0.0f);

            //Hide all stars
            SetStarCount(0);

            // NaN makes IndicateStarCountdown clear every countdown flag whatever the index.
            IndicateStarCountdown(_CurrentStarCount + 1, float.NaN);            
        }

        //------------------------------------------------------------------------

        private void SetMissionTime(float seconds)
        {
            _TimeText.text = GenericTimeFormatter.FormatDynamic(seconds);
        }

        private void SetProgress(float progress)
        {
            _ProgressIndicatorImage.fillAmount = progress;
        }

        private void SetStarCount(int starCount)
        {
            // Skips the loop on frames where the count is unchanged, so triggers are not re-fired
            // every frame.
            if (starCount != _CurrentStarCount)
            {
                for (int starIndex = 0; starIndex < 3; ++starIndex)
                {
                    // Compares old and new ownership per star. For example, going from 3 to 1
                    // keeps star 0 and fires lose on stars 1 and 2, and going from 0 to 2 fires
                    // gain on stars 0 and 1.
                    bool hasStar = _CurrentStarCount > starIndex;
                    bool willHaveStar = starCount > starIndex;

                    if (hasStar != willHaveStar)
                    {
                        if (willHaveStar)
                        {
                            _StarAnimatorControllers[starIndex]._GainStar.SetTrigger();
                        }
                        else
                        {
                            _StarAnimatorControllers[starIndex]._LoseStar.SetTrigger();
                        }
                    }
                }

                // Stored only after the loop, because the loop needs the old count.
                _CurrentStarCount = starCount;
            }
        }

        private void IndicateStarCountdown(int starIndex, float seconds)
        {
            for (int star = 0; star < 3; ++star)
            {
                bool indicated = false;

                // A NaN or infinite time leaves the star unflagged.
                if (star == starIndex && !float.IsNaN(seconds) && !float.IsInfinity(seconds))
                {
                    indicated = (seconds < _RemainingTimeToStartCountdown);
                }

                // Every star is written each call, so stars other than starIndex are reset to
                // false.
                _StarAnimatorControllers[star]._StarCountdown.SetValue(indicated);
            }
        }
    }
}
