/*
 * Shows one daily quest as a list row. Awake resolves child components by their registered string
 * IDs, wires the claim button and finds the position transition component. UpdateIndicator stores
 * the quest data and, only when something changed, recomputes cached sort keys and refreshes the
 * icon, progress fill, texts, state-dependent objects and animator bools. Compare orders rows from
 * those cached keys, so UpdateIndicator must run on a row before it is sorted. UpdatePosition and
 * FastForwardPosition move the row toward a target slot, and the claim button claims the reward
 * through DailyQuests and plays a currency animation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class DailyQuestIndicator : MonoBehaviour
    {
        private const string TAG = "DailyQuestIndicator: ";

        /// <summary>
        /// Each ID names a child registered with NewRequiredComponentsWithID; the attribute gives
        /// the component type it must resolve to, and UpdateComponentsWithID looks all of them up
        /// in Awake.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        protected string _TypeIconImageComponentID = "type_icon_image";
        [SerializeField]
        [RequiredComponentID(typeof(Image), true)]
        protected string _ProgressIndicatorComponentID = "progress_indicator";
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _ProgressTextComponentID = "progress_text";
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _DescriptionTextComponentID = "description_text";
        [SerializeField]
        [RequiredComponentID(typeof(Text), true)]
        protected string _RewardValueTextComponentID = "reward_value_text";
        [SerializeField]
        [RequiredComponentID(typeof(Button), true)]
        protected string _ClaimRewardButtonComponentID = "claim_reward_button";
        /// <summary>
        /// The coin and scrap objects are toggled in RebuildGUI by the quest's reward type, so at
        /// most one of them is active for a given quest.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _EnableOnCoinRewardComponentID = "enable_on_coin_reward";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _EnableOnScrapRewardComponentID = "enable_on_scrap_reward";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _RewardAnimationStartPosComponentID = "reward_animation_start_pos";
        /// <summary>
        /// These five IDs resolve to lists of every matching Transform, and RebuildGUI toggles each
        /// list as a group from the quest state.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _EnableOnInProgressComponentID = "enable_on_in_progress";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _DisableOnInProgressComponentID = "disable_on_in_progress";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _EnableOnFinishedComponentID = "enable_on_finished";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _EnableOnClaimedComponentID = "enable_on_claimed";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        protected string _DisableOnClaimedComponentID = "disable_on_claimed";
        [SerializeField]
        [RequiredComponentID(typeof(Animator), true)]
        protected string _AnimatorComponentID = "animator";

        [SerializeField]
        AnimatorController _AnimatorController = new AnimatorController();
        /// <summary>
        /// Format string filled with the current action count as {0} and the total as {1}, giving
        /// for example "3 / 10".
        /// </summary>
        [SerializeField]
        string _ProgressString = "{0} / {1}";

        Image _TypeIconImage;
        Image _ProgressIndicator;
        Text _ProgressText;
        Text _DescriptionText;
        Text _RewardValueText;
        Button _ClaimRewardButton;
        Transform _EnableOnCoinReward;
        Transform _EnableOnScrapReward;
        Transform _RewardAnimationStartPos;
        List<Transform> _EnableOnInProgress;
        List<Transform> _DisableOnInProgress;
        List<Transform> _EnableOnFinished;
        List<Transform> _EnableOnClaimed;
        List<Transform> _DisableOnClaimed;
        Animator _Animator;
        NewRequiredComponentsWithID _NewComponentsWithID;
        AutoTransformToRectTransitionBase _AutoTransformToRectTransitionBase;
        /// <summary>
        /// Quest shown by this row; it stays unset until the first UpdateIndicator call, and
        /// RebuildGUI, UpdateSortValues and the claim handler all read it.
        /// </summary>
        UserDailyQuestsData.QuestData _QuestData;
        /// <summary>
        /// Quest expiry timestamp seen at the last rebuild; a new expiry forces a rebuild even when
        /// the same quest data is passed again.
        /// </summary>
        double _NextQuestsTimestamp;

        /// <summary>
        /// Looks the component up once and adds it if the GameObject lacks it, then returns the
        /// cached reference.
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

        /// <summary>
        /// Single-component IDs use GetRegisteredComponent, while the enable/disable groups use
        /// GetRegisteredComponents so one ID can cover several objects.
        /// </summary>
        void UpdateComponentsWithID()
        {
            _TypeIconImage = NewComponentsWithID.GetRegisteredComponent<Image>(_TypeIconImageComponentID);
            _ProgressIndicator = NewComponentsWithID.GetRegisteredComponent<Image>(_ProgressIndicatorComponentID);

            _ProgressText = NewComponentsWithID.GetRegisteredComponent<Text>(_ProgressTextComponentID);
            _DescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionTextComponentID);
            _RewardValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_RewardValueTextComponentID);

            _ClaimRewardButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ClaimRewardButtonComponentID);
            _EnableOnCoinReward = NewComponentsWithID.GetRegisteredComponent<Transform>(_EnableOnCoinRewardComponentID);
            _EnableOnScrapReward = NewComponentsWithID.GetRegisteredComponent<Transform>(_EnableOnScrapRewardComponentID);
            _RewardAnimationStartPos = NewComponentsWithID.GetRegisteredComponent<Transform>(_RewardAnimationStartPosComponentID);

            _EnableOnInProgress = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnInProgressComponentID);
            _DisableOnInProgress = NewComponentsWithID.GetRegisteredComponents<Transform>(_DisableOnInProgressComponentID);
            _EnableOnFinished = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnFinishedComponentID);

            _EnableOnClaimed = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnClaimedComponentID);
            _DisableOnClaimed = NewComponentsWithID.GetRegisteredComponents<Transform>(_DisableOnClaimedComponentID);

            _Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
        }

        /// <summary>
        /// Sort keys cached by UpdateSortValues so Compare does no work on quest data while
        /// sorting.
        /// </summary>
        SortValue _SortValue;
        double _SecondarySortValue;

        /// <summary>
        /// The numeric values set the list order: finished-but-unclaimed first, then in progress,
        /// then claimed, with Null last; Compare also gives null indicators the Null value.
        /// </summary>
        enum SortValue
        {
            Finished = 0,
            InProgress = 1,
            Claimed = 2,
            Null = 3,
        }

        /// <summary>
        /// Compares by state, then by the secondary key, then by quest ID, returning -1, 0 or 1;
        /// null indicators sort as Null with a secondary key of 0.
        /// </summary>
        public static int Compare(DailyQuestIndicator lhs, DailyQuestIndicator rhs)
        {
            int lSortValue, rSortValue;
            double lSecondarySortValue, rSecondarySortValue;

            if (lhs == null)
            {
                lSortValue = (int)SortValue.Null;
                lSecondarySortValue = 0;
            }
            else
            {
                lSortValue = (int)lhs._SortValue;
                lSecondarySortValue = lhs._SecondarySortValue;
            }

            if (rhs == null)
            {
                rSortValue = (int)SortValue.Null;
                rSecondarySortValue = 0;
            }
            else
            {
                rSortValue = (int)rhs._SortValue;
                rSecondarySortValue = rhs._SecondarySortValue;
            }

            // Example: a Finished row (0) against a Claimed row (2) gives -2, and the final sign
            // makes the result -1, so the finished row comes first.
            float comparisonValue = lSortValue - rSortValue;

            if (Mathf.Approximately(comparisonValue, 0f))
            {
                // Only reached on equal states; the secondary key is a negated relative timestamp,
                // so the row updated later has the smaller key and sorts earlier.
                comparisonValue = (float)(lSecondarySortValue - rSecondarySortValue);

                if (Mathf.Approximately(comparisonValue, 0f) &&
                    lhs != null && rhs != null)
                {
                    // Final tie-break by ascending quest ID, applied only when both sides are real
                    // indicators, so rows with equal keys keep a fixed order between sorts.
                    comparisonValue = (lhs._QuestData._ID - rhs._QuestData._ID);
                }
            }

            return Mathf.Approximately(comparisonValue, 0f) ? 0 : Mathf.RoundToInt(Mathf.Sign(comparisonValue));
        }

        /// <summary>
        /// Returns the timestamp's offset from one day before the quest expiry. Example: expiry
        /// 100000 and timestamp 90000 give 90000 - 100000 + 86400 = 76400.
        /// </summary>
        static double CalcRelativeTimestamp(double timestamp)
        {
            double questsExpireTimestamp = DailyQuests.Get().GetDailyQuestsData()._ExpireTimestamp;
            double nextMidnightDelta = timestamp - questsExpireTimestamp + 86400d;

            return nextMidnightDelta;
        }

        /// <summary>
        /// Only changed input triggers UpdateSortValues and RebuildGUI, so callers can pass the
        /// same data on every refresh at little cost.
        /// </summary>
        public void UpdateIndicator(UserDailyQuestsData.QuestData questData)
        {
            double questsExpireTimestamp = DailyQuests.Get().GetDailyQuestsData()._ExpireTimestamp;

            // The expiry timestamps are cast to float and compared with Mathf.Approximately; a
            // differing quest data instance or a new expiry both cause a rebuild.
            if (_QuestData != questData || !Mathf.Approximately((float)_NextQuestsTimestamp, (float)questsExpireTimestamp))
            {
                _QuestData = questData;
                _NextQuestsTimestamp = questsExpireTimestamp;

                UpdateSortValues();

                RebuildGUI();
            }
        }

        /// <summary>
        /// The destination is assigned only when it differs from the current one, so passing the
        /// same slot again does not reassign it.
        /// </summary>
        public void UpdatePosition(RectTransform target)
        {
            if (_AutoTransformToRectTransitionBase.TweenDestination != target)
            {
                _AutoTransformToRectTransitionBase.TweenDestination = target;
            }
        }

        /// <summary>
        /// Jumps the transition straight to its destination instead of letting it animate there.
        /// </summary>
        public void FastForwardPosition()
        {
            _AutoTransformToRectTransitionBase.FastForward();
        }

        /// <summary>
        /// State checks run in this order, so a quest reported as in progress is never classed as
        /// finished or claimed; a quest matching none of the three logs an error and sorts with
        /// Null.
        /// </summary>
        void UpdateSortValues()
        {
            if (_QuestData.IsInProgress())
            {
                _SortValue = SortValue.InProgress;
            }
            else if (_QuestData.IsFinishedUnclaimedReward())
            {
                _SortValue = SortValue.Finished;
            }
            else if (_QuestData._ClaimedReward)
            {
                _SortValue = SortValue.Claimed;
            }
            else
            {
                Debug.LogError("DailyQuestIndicator: Unknown state of quest data!", this);
                _SortValue = SortValue.Null;
            }

            _SecondarySortValue = -CalcRelativeTimestamp(_QuestData._LastUpdateTimestamp);
        }

        /// <summary>
        /// Writes every visual from _QuestData on each call, so a rebuild fully replaces what the
        /// previous quest showed.
        /// </summary>
        void RebuildGUI()
        {
            DailyQuestDescription questDescription = _QuestData.GetQuestDescription();

            // Float division, e.g. 3 actions of 10 gives a fill of 0.3; a total of 0 yields
            // Infinity or NaN instead of throwing.
            float fillAmount = (float)_QuestData._ActionCount / (float)questDescription._ActionCountTotal;

            _TypeIconImage.sprite = DailyQuestsScreen.GetQuestTypeIconLoaded(questDescription._Type);
            _ProgressIndicator.fillAmount = fillAmount;
            _ProgressText.text = StringExtensions.Format_(_ProgressString, new object[] { _QuestData._ActionCount, questDescription._ActionCountTotal });
            _DescriptionText.text = Localisation.Get().GetString(questDescription._DescriptionLocKey);
            _RewardValueText.text = _QuestData._RewardValue.ToString();
            // Only the Button component is toggled, and it is on only while the quest is finished
            // with its reward unclaimed.
            _ClaimRewardButton.enabled = _QuestData.IsFinishedUnclaimedReward();
            _EnableOnCoinReward.gameObject.SetActive(_QuestData._RewardType == SoftCurrencyType.Coins);
            _EnableOnScrapReward.gameObject.SetActive(_QuestData._RewardType == SoftCurrencyType.Resources);
            _EnableOnInProgress.ForEach((t) => t.gameObject.SetActive(_QuestData.IsInProgress()));
            _DisableOnInProgress.ForEach((t) => t.gameObject.SetActive(!_QuestData.IsInProgress()));
            _EnableOnFinished.ForEach((t) => t.gameObject.SetActive(_QuestData.IsFinishedUnclaimedReward()));
            _EnableOnClaimed.ForEach((t) => t.gameObject.SetActive(_QuestData.ClaimedReward()));
            _DisableOnClaimed.ForEach((t) => t.gameObject.SetActive(!_QuestData.ClaimedReward()));

            // The three animator bools follow the same state checks used for the enable/disable
            // groups above.
            _AnimatorController._InProgress.SetValue(_QuestData.IsInProgress());
            _AnimatorController._Finished.SetValue(_QuestData.IsFinishedUnclaimedReward());
            _AnimatorController._Claimed.SetValue(_QuestData.ClaimedReward());
        }

        /// <summary>
        /// Components must be resolved first because the animator controller and the button
        /// listener both use the looked-up references; the transition component is taken from this
        /// same GameObject.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();

            _AnimatorController.Initialize(_Animator);
            _ClaimRewardButton.onClick.AddListener(OnClaimRewardButtonClicked);
            _AutoTransformToRectTransitionBase = gameObject.GetComponent<AutoTransformToRectTransitionBase>();
        }

        /// <summary>
        /// ClaimQuestReward returns the granted currencies, and the amount for this quest's reward
        /// type is animated from _RewardAnimationStartPos.
        /// </summary>
        void OnClaimRewardButtonClicked()
        {
            SoftCurrency reward = DailyQuests.Get().ClaimQuestReward(_QuestData._ID);

            GainedCurrencyAnimScreen.Get().AnimateSoftCurrency(_QuestData._RewardType, reward[_QuestData._RewardType], _RewardAnimationStartPos);
        }

        /// <summary>
        /// Serialized wrapper registering the in_progress, finished and claimed bool parameters
        /// with the base animator controller.
        /// </summary>
        [Serializable]
        class AnimatorController : GUIAnimatorControllerBase
        {
            public GUIAnimatorBoolProperty _InProgress = new GUIAnimatorBoolProperty("in_progress");
            public GUIAnimatorBoolProperty _Finished = new GUIAnimatorBoolProperty("finished");
            public GUIAnimatorBoolProperty _Claimed = new GUIAnimatorBoolProperty("claimed");

            protected override void RegisterProperties()
            {
                AddProperty(_InProgress);
                AddProperty(_Finished);
                AddProperty(_Claimed);
            }
        }
    }
}
