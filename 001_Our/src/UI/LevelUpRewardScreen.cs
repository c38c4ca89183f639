/*
 * Shows the player each level-up reward not yet collected, one level at a time.
 * CheckPendingPlayerLevelRewards opens the screen when a reward is pending, the screen is not
 * already open, and the gained-currency screen is not open. The check runs at Start, on a level
 * change, when this screen closes and when the currency screen closes. Opening fills the labels
 * from the pending reward and plays a sound. The Next button fires the animator trigger, and
 * animation events then open the tech tree, or grant the reward, start the hard-currency animation
 * and close this screen, after which the check runs again for any further pending level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Screen for informing about levelup reward.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class LevelUpRewardScreen : BaseUnityUIScreen
	{
		private const string TAG = "LevelUpRewardScreen: ";

		#region Editor Properties

		/// <summary>
		/// Each ID names a component registered on NewRequiredComponentsWithID, and
		/// UpdateComponentsWithID resolves them all in Awake.
		/// </summary>
		[RequiredComponentID(typeof(Animator), true)]
		[SerializeField] private string _AnimatorComponentID = "animator";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] private string _NextButtonComponentID = "next_button";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField] private string _HcIconExplodeCenterPointComponentID = "hc_icon_explode_center_point";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _PreviousLevelLabelComponentID = "previous_level_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _LevelLabelComponentID = "level_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _HcRewardLabelComponentID = "hc_reward_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] private string _UnlockedBuildingLabelComponentID = "unlocked_building_label";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField] private string _UnlockedBuildingIndicatorComponentID = "unlocked_building_indicator";

		#endregion

		private Animator _Animator;
		private Button _NextButton;
		private Transform _HcIconExplodeCenterPoint;

		/// <summary>
		/// Lists are used because several objects can be registered under one ID, and all of them
		/// are updated together.
		/// </summary>
		private List<Text> _PreviousLevelLabel;
		private List<Text> _LevelLabel;
		private Text _HcRewardLabel;
		private Text _UnlockedBuildingLabel;
		private List<Transform> _UnlockedBuildingIndicator;

		[SerializeField] private string _LevelupSoundID = "snd_levelup_01";
		/// <summary>
		/// Wraps the Animator, and needs Initialize with the resolved Animator before its trigger
		/// is used.
		/// </summary>
		[SerializeField] private AnimatorController _AnimatorController = new AnimatorController();

		private NewRequiredComponentsWithID _NewComponentsWithID;

		/// <summary>
		/// Lazily fetches, or adds, the ID registry component, so this works even before any other
		/// setup has run.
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

		private void UpdateComponentsWithID()
		{
			_Animator = NewComponentsWithID.GetRegisteredComponent<Animator>(_AnimatorComponentID);
			_NextButton = NewComponentsWithID.GetRegisteredComponent<Button>(_NextButtonComponentID);
			_HcIconExplodeCenterPoint = NewComponentsWithID.GetRegisteredComponent<Transform>(_HcIconExplodeCenterPointComponentID);
			_PreviousLevelLabel = NewComponentsWithID.GetRegisteredComponents<Text>(_PreviousLevelLabelComponentID);
			_LevelLabel = NewComponentsWithID.GetRegisteredComponents<Text>(_LevelLabelComponentID);
			_HcRewardLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HcRewardLabelComponentID);
			_UnlockedBuildingLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_UnlockedBuildingLabelComponentID);
			_UnlockedBuildingIndicator = NewComponentsWithID.GetRegisteredComponents<Transform>(_UnlockedBuildingIndicatorComponentID);
		}

		/// <summary>
		/// The screen is loaded on demand (ScreenLoader) under its default ID.
		/// </summary>
		public static RuntimeScreenReference<LevelUpRewardScreen> Get()
		{
			return RuntimeScreenReference<LevelUpRewardScreen>.DefaultId();
		}

		#region Animator Script

		/// <summary>
		/// Called from an animation event: shows the tech tree with what the new level unlocked.
		/// </summary>
		public void Animator_OpenTechTree()
		{
			TechTreeScreen.Get().OpenScreenAsync();
		}

		public void Animator_BeginExplodeAnimation()
		{
			var playerDataHandler = GameData.Get().PlayerDataHandler;
			// Read before GivePendingRewardForLevel, so the currency animation uses the amount of
			// the reward as it was pending.
			int HardCurrency = playerDataHandler.GetPendingRewardForLevel()._HardCurrency;

			playerDataHandler.GivePendingRewardForLevel();
			GainedCurrencyAnimScreen.Get().AnimateHardCurrency(HardCurrency, _HcIconExplodeCenterPoint);
			// Closing leads to OnClosed, which checks again. If the currency animation screen is
			// open or opening, that check fails and OnGainedCurrencyScreenClosed retries once it
			// closes.
			CloseScreen();
		}

		#endregion

		protected override void Awake()
		{
			UpdateComponentsWithID();
			// The components must be resolved first, because Initialize takes the resolved
			// Animator.
			_AnimatorController.Initialize(_Animator);
			base.Awake();
			// This depends on _NextButton having been resolved in UpdateComponentsWithID above.
			_NextButton.onClick.AddListener(OnNextButtonClicked);
		}

		protected void Start()
		{
			GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;
			// Without this subscription, a reward held back while the currency screen is open
			// would not be shown after that screen closes.
			GainedCurrencyAnimScreen.Get()._OnScreenClosed += OnGainedCurrencyScreenClosed;

			CheckPendingPlayerLevelRewards();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;
		}

		protected override void OnBeginOpening()
		{
			// Labels are filled before the sound, each time the screen starts opening.
			RebuildGUI();
			TCSoundManager.Get().Play(_LevelupSoundID);
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			CheckPendingPlayerLevelRewards();
		}

		protected void RebuildGUI()
		{
			var reward = GameData.Get().PlayerDataHandler.GetPendingRewardForLevel();
			int hardCurrencyReward = reward._HardCurrency;

			var unlockedBuilding = GameData.Get().PlayerDataHandler.FindPendingUnlockedBuildingRewardForLevel();
			bool isBuildingUnlocked = unlockedBuilding != null;

			// The level shown is the one after the last rewarded level: if
			// LastReceivedRewardsLevel is 4, the labels read 5 and 4.
			int unlockedLevel = GameData.Get().PlayerDataHandler.LastReceivedRewardsLevel + 1;
			var unlockedLevelText = unlockedLevel.ToString();
			_LevelLabel.ForEach(l => l.text = unlockedLevelText);
			
			var previousLevelText = (unlockedLevel - 1).ToString();
			_PreviousLevelLabel.ForEach(l => l.text = previousLevelText);
			
			_HcRewardLabel.text = hardCurrencyReward.ToString();
			
			// Indicators are hidden when no building was unlocked, and the label text is then left
			// as it was.
			_UnlockedBuildingIndicator.ForEach(i => i.gameObject.SetActive(isBuildingUnlocked));

			if (unlockedBuilding != null)
			{
				_UnlockedBuildingLabel.text = Localisation.Get().GetString("LEVEL_UP_REWARD_UNLOCKED_BUILDING", unlockedBuilding.BuildingName);
			}
		}

		protected void CheckPendingPlayerLevelRewards()
		{
			// All three conditions must hold: the screen is not already open, a reward is pending,
			// and the currency animation screen is not open or opening.
			bool shouldOpen = !IsOpenedOrOpening;
			shouldOpen = shouldOpen && GameData.Get().PlayerDataHandler.IsPendingRewardForLevel();
			shouldOpen = shouldOpen && !GainedCurrencyAnimScreen.Get().IsOpenedOrOpening;

			if (shouldOpen)
			{
				OpenScreen();
			}
		}

		private void OnPlayerLevelChanged(int newLevel, int oldLevel)
		{
			CheckPendingPlayerLevelRewards();
		}

		private void OnGainedCurrencyScreenClosed()
		{
			CheckPendingPlayerLevelRewards();
		}

		private void OnNextButtonClicked()
		{
			// Starts the animation whose events call the Animator_ methods above.
			_AnimatorController._Animate.SetTrigger();
		}

		[System.Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			/// <summary>
			/// This trigger name has to match a trigger parameter in the Animator.
			/// </summary>
			public GUIAnimatorTriggerProperty _Animate = new GUIAnimatorTriggerProperty("StartAnimation");

			protected override void RegisterProperties()
			{
				AddProperty(_Animate);
			}
		}
	}
}
