/*
 * Drives the daily quests screen: it wires its close and double-reward buttons, clones the reward
 * box into two final-reward slots, and keeps a reset countdown text up to date every frame. While
 * the screen is visible it listens to the DailyQuests update event, and each update rebuilds the
 * animator flags and the double-reward button state. Becoming invisible removes the listener and
 * clears all four animator flags. The child components are looked up by string ID in Awake, so
 * every later method relies on Awake having run first.
 */
namespace Our.UI {
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(NewRequiredComponentsWithID))]
public class DailyQuestsScreen : BaseUnityUIScreen, IRestrictiveScreen
{
        private const string TAG = "DailyQuestsScreen: ";
        /// <summary>
        /// Every button registered under the close-button ID closes the screen, so several close
        /// buttons can share one ID.
        /// </summary>
        private List<UnityEngine.UI.Button> _CloseButtons;
        [RequiredComponentID(typeof(UnityEngine.UI.Button), true)]
        [SerializeField] protected string _CloseButtonComponentID = "close_button";
        [SerializeField, RequiredComponentID(typeof(Animator), true)]
        protected string _AnimatorComponentID = "animator";
        private Animator _Animator;

        [RequiredComponentID(typeof(UnityEngine.UI.Button), true)]
        [SerializeField] protected string _DoubleRewardButtonComponentID = "double_reward_button";
        private Button _DoubleRewardButton;

        [RequiredComponentID(typeof(DailyQuestsRewardBoxGUI), true)]
        [SerializeField] protected string _RewardBoxComponentID = "reward_box";
        private DailyQuestsRewardBoxGUI _RewardBox;

        [SerializeField, RequiredComponentID(typeof(Text), true)]
        protected string _RemainingTimeToResetTextComponentID = "remaining_time_to_reset";
        /// <summary>
        /// All texts registered under the countdown ID get the same formatted string.
        /// </summary>
        private List<Text> _RemainingTimeToResetTexts;

        [SerializeField] private TimeFormatter _RemainingTimeFormatter = new TimeFormatter();
        /// <summary>
        /// Last string written to the countdown texts; Update compares against it so texts are only
        /// reassigned when the formatted value changes.
        /// </summary>
        private string _RemainingTimeString = string.Empty;

        [System.Serializable]
        private class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _IsInProgress = new GUIAnimatorBoolProperty("is_in_progress");
            public GUIAnimatorBoolProperty _IsFinished = new GUIAnimatorBoolProperty("is_finished");
            public GUIAnimatorBoolProperty _ClaimedRewards = new GUIAnimatorBoolProperty("claimed_rewards");
            public GUIAnimatorBoolProperty _EnabledDoubleRewards = new GUIAnimatorBoolProperty("enabled_double_rewards");

            protected override void RegisterProperties()
            {
                AddProperty(_IsInProgress);
                AddProperty(_IsFinished);
                AddProperty(_ClaimedRewards);
                AddProperty(_EnabledDoubleRewards);
            }
        }

        [SerializeField] private AnimatorController _AnimatorController = new AnimatorController();

        /// <summary>
        /// Sprites indexed by the integer value of DailyQuestType, read through
        /// GetQuestTypeIconLoaded.
        /// </summary>
        [SerializeField, EnumBasedArray(typeof(DailyQuestType))] private SpriteArrayWrapper _QuestTypeIcons = new SpriteArrayWrapper();
        private NewRequiredComponentsWithID _NewComponentsWithID = null;

        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            // Lazily fetches the ID registry, adding it to the GameObject on first access, and
            // caches it so later lookups skip the component search.
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID =  gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        /// <summary>
        /// Fills the cached component fields from the ID registry; Awake calls it before base.Awake
        /// so the fields are already set when base.Awake runs.
        /// </summary>
        private void UpdateComponentsWithID()
        {
            _CloseButtons = NewComponentsWithID.GetRegisteredComponents<UnityEngine.UI.Button>(_CloseButtonComponentID);
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _DoubleRewardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DoubleRewardButtonComponentID);
            _RewardBox = NewComponentsWithID.GetRegisteredComponent<DailyQuestsRewardBoxGUI>(_RewardBoxComponentID);
            _RemainingTimeToResetTexts = NewComponentsWithID.GetRegisteredComponents<Text>(_RemainingTimeToResetTextComponentID);
        }


        public static RuntimeScreenReference<DailyQuestsScreen> Get()
        {
            return RuntimeScreenReference<DailyQuestsScreen>.DefaultId();
        }

        /// <summary>
        /// Reads the icon from the loaded screen instance by casting the enum to an int index into
        /// _QuestTypeIcons.
        /// </summary>
        public static Sprite GetQuestTypeIconLoaded(DailyQuestType questType)
        {
            return Get().GetLoaded()._QuestTypeIcons[(int)questType];
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            // Runs on every opening of the screen, not only the first.
            DailyQuestsServerDataHander.UpdateScheduledUpdateRequest();
        }

        protected override void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
            _CloseButtons.ForEach(b => b.onClick.AddListener(OnCloseButtonClicked));
            _AnimatorController.Initialize(_Animator);
            _DoubleRewardButton.onClick.AddListener(OnDoubleRewardButtonClicked);
            // Must come after UpdateComponentsWithID, since it clones the _RewardBox found there.
            InitializeRewardBoxes();
        }

        protected void Update()
        {
            float remainingTime;
            // Without quest data the countdown falls back to the fixed value 86400, which passes
            // through the same formatter as real values.
            if (DailyQuests.Get().IsDailyQuestDataAvailable())
            {
                remainingTime = DailyQuests.Get().GetDailyQuestsData().CalculateRemainingTime();
            }
            else
            {
                remainingTime = 86400f;
            }

            string remainingTimeString = _RemainingTimeFormatter.Format(remainingTime);
            if(remainingTimeString != _RemainingTimeString)
            {
                _RemainingTimeString = remainingTimeString;

                for (int i = 0; i < _RemainingTimeToResetTexts.Count; i++)
                {
                    Text remainingTimeToResetText = _RemainingTimeToResetTexts[i];
                    // Disabled texts are skipped and keep their old string until the formatted
                    // value changes again while they are enabled.
                    if (remainingTimeToResetText.enabled)
                    {
                        remainingTimeToResetText.text = _RemainingTimeString;
                    }
                }
            }
        }

        protected override void OnBecameVisible()
        {
            base.OnBecameVisible();
            // Subscribed only while visible; OnBecameInvisible removes the same handler, so the
            // pair must stay balanced.
            DailyQuests.Get()._OnDailyQuestsUpdate += OnDailyQuestsUpdate;
            RebuildGUI();
        }

        protected override void OnBecameInvisible()
        {
            base.OnBecameInvisible();
            DailyQuests.Get()._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;
            // During app shutdown the animator flags are left as they are.
            if(!App.IsShuttingDown)
            {
                UpdateAnimator(false);
            }
        }

        private void InitializeRewardBoxes()
        {
            // The clone is inserted directly after the original; for example an original at
            // sibling index 2 puts the clone at index 3.
            int siblingIndex = _RewardBox.transform.GetSiblingIndex() + 1;
            GameObject go = OurPrefabUtils.Instatiate(_RewardBox.gameObject) as GameObject;

            go.transform.SetParent(_RewardBox.transform.parent, false);
            go.transform.SetSiblingIndex(siblingIndex);

            // The original box is used as the right slot with FinalRewardIndex.First and the clone
            // as the left slot with FinalRewardIndex.Second.
            DailyQuestsRewardBoxGUI rightRewardBox = _RewardBox;
            DailyQuestsRewardBoxGUI leftRewardBox = go.GetOrAddComponent<DailyQuestsRewardBoxGUI>();

            rightRewardBox.Initialize(UserDailyQuestsData.FinalRewardIndex.First);
            leftRewardBox.Initialize(UserDailyQuestsData.FinalRewardIndex.Second);
        }

	    private void RebuildGUI()
	    {
            UpdateAnimator(true);
            // Sets the Button component's enabled flag, not the GameObject's active state.
            _DoubleRewardButton.enabled = DailyQuests.Get().CanEnableDoubleFinalReward();
	    }

        /// <summary>
        /// With enable false every flag is cleared; otherwise, for example, all quest rewards
        /// claimed but final rewards not claimed sets only _IsFinished, plus _EnabledDoubleRewards
        /// if double rewards are on.
        /// </summary>
        private void UpdateAnimator(bool enable)
        {
            DailyQuests dQs = DailyQuests.Get();
            _AnimatorController._IsInProgress.SetValue(enable && !dQs.ClaimedAllQuestRewards);
            _AnimatorController._IsFinished.SetValue(enable && dQs.ClaimedAllQuestRewards && !dQs.ClaimedAllFinalRewards);
            _AnimatorController._ClaimedRewards.SetValue(enable && dQs.ClaimedAllFinalRewards);
            _AnimatorController._EnabledDoubleRewards.SetValue(enable && dQs.DoubleFinalRewardEnabled);
        }

        private void OnDailyQuestsUpdate()
        {
            RebuildGUI();
        }
        
        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }

        private void OnDoubleRewardButtonClicked()
        {
            DailyQuests.Get().EnableDoubleFinalReward();
        }
}
}
