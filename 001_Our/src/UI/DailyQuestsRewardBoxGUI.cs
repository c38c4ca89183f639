/*
 * Shows one final reward box, chosen through Initialize with a FinalRewardIndex, that can appear
 * once all quest rewards are claimed. RebuildGUI runs when the screen becomes visible and on every
 * DailyQuests update, and UpdateAnimator decides whether the box GameObject is active and whether
 * the animator shows it opened or closed. The claim button only switches the animator to opened;
 * the reward itself is claimed in Animator_BeginExplodeAnimation, which then plays a hard-currency
 * animation from a marked transform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class DailyQuestsRewardBoxGUI : ScreenComponentBase
    {
        private const string TAG = "DailyQuestsRewardBoxGUI: ";

        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _AnimatorComponentID = "animator";
        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        protected string _ClaimRewardButtonComponentID = "claim_reward_button";
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _RewardValueTextComponentID = "reward_value_text";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _RewardAnimationStartPosComponentID = "reward_animation_start_pos";

        [SerializeField]
        private AnimatorController _AnimatorController = new AnimatorController();

        private Animator _Animator;
        private Button _ClaimRewardButton;
        private Text _RewardValueText;
        private Transform _RewardAnimationStartPos;

        /// <summary>
        /// Selects which final reward this box claims and checks; it is set through Initialize.
        /// </summary>
        private UserDailyQuestsData.FinalRewardIndex _FinalRewardIndex;

        void UpdateComponentsWithID()
        {
            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
            _ClaimRewardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ClaimRewardButtonComponentID);
            _RewardValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_RewardValueTextComponentID);
            _RewardAnimationStartPos = NewComponentsWithID.GetRegisteredComponent<Transform>(_RewardAnimationStartPosComponentID);
        }

        public void Initialize(UserDailyQuestsData.FinalRewardIndex finalRewardIndex)
        {
            _FinalRewardIndex = finalRewardIndex;
        }

        /// <summary>
        /// The actual claim happens here rather than in the click handler, using the amount
        /// ClaimFinalReward returns.
        /// </summary>
        protected void Animator_BeginExplodeAnimation()
        {
            int reward = DailyQuests.Get().ClaimFinalReward(_FinalRewardIndex);

            GainedCurrencyAnimScreen.Get().AnimateHardCurrency(reward, _RewardAnimationStartPos);
        }

        protected override void OnScreenBecameVisible()
        {
            base.OnScreenBecameVisible();

            DailyQuests.Get()._OnDailyQuestsUpdate += OnDailyQuestsUpdate;

            RebuildGUI(true);
        }

        /// <summary>
        /// Leaving the screen rebuilds with enable false, which deactivates the box and clears both
        /// animator bools; this is skipped while the app is shutting down.
        /// </summary>
        protected override void OnScreenBecameInvisible()
        {
            base.OnScreenBecameInvisible();

            DailyQuests.Get()._OnDailyQuestsUpdate -= OnDailyQuestsUpdate;

            if (!App.IsShuttingDown)
            {
                RebuildGUI(false);
            }
        }

        /// <summary>
        /// IDs are resolved before the base Awake, and the animator controller and button listener
        /// need the resolved references.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            base.Awake();

            _AnimatorController.Initialize(_Animator);
            _ClaimRewardButton.onClick.AddListener(OnClaimRewardButtonClicked);
        }

        /// <summary>
        /// Requested enabling is overridden to false whenever no quest data is available, and the
        /// reward text is cleared in that case.
        /// </summary>
        void RebuildGUI(bool enable)
        {
            DailyQuests dailyQuests = DailyQuests.Get();
            bool dataAvailable = dailyQuests.IsDailyQuestDataAvailable();

            enable = enable && dataAvailable;

            UpdateAnimator(enable);

            // The button works only when enabled, all quest rewards are claimed, and this final
            // reward is still unclaimed.
            _ClaimRewardButton.enabled = enable && dailyQuests.ClaimedAllQuestRewards && !dailyQuests.ClaimedFinalReward(_FinalRewardIndex);

            if (dataAvailable)
            {
                _RewardValueText.text = dailyQuests.GetDailyQuestsData()._FinalRewardHC.ToString();
            }
            else
            {
                _RewardValueText.text = string.Empty;
            }
        }

        /// <summary>
        /// Example: with all quest rewards claimed, index Second and double final reward disabled,
        /// the reward is unavailable and the box is deactivated.
        /// </summary>
        void UpdateAnimator(bool enable)
        {
            bool rewardAvailable, rewardOpened;
            DailyQuests dailyQuests = DailyQuests.Get();

            // Until every quest reward is claimed, neither box is available.
            if (!dailyQuests.ClaimedAllQuestRewards)
            {
                rewardAvailable = false;
                rewardOpened = false;
            }
            else if (_FinalRewardIndex == UserDailyQuestsData.FinalRewardIndex.First || dailyQuests.DoubleFinalRewardEnabled)
            {
                rewardAvailable = true;
                rewardOpened = dailyQuests.ClaimedFinalReward(_FinalRewardIndex);
            }
            else
            {
                rewardAvailable = false;
                rewardOpened = false;
            }

            // The box stays active only while it is enabled and available; the animator then shows
            // opened when its reward is already claimed and closed otherwise.
            gameObject.SetActive(enable && rewardAvailable);
            _AnimatorController._Opened.SetValue(enable && rewardAvailable && rewardOpened);
            _AnimatorController._Closed.SetValue(enable && rewardAvailable && !rewardOpened);
        }

        void OnDailyQuestsUpdate()
        {
            RebuildGUI(true);
        }

        /// <summary>
        /// Only flips the animator to its opened state; no reward is claimed in this handler.
        /// </summary>
        void OnClaimRewardButtonClicked()
        {
            _AnimatorController._Opened.SetValue(true);
            _AnimatorController._Closed.SetValue(false);
        }

        [Serializable]
        class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _Opened = new GUIAnimatorBoolProperty("opened");
            public GUIAnimatorBoolProperty _Closed = new GUIAnimatorBoolProperty("closed");

            protected override void RegisterProperties()
            {
                AddProperty(_Opened);
                AddProperty(_Closed);
            }
        }
    }
}
