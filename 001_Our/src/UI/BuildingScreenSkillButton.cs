using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Upgrade button for one skill: it shows activation, availability, lock and timer state, and
	/// refreshes when the skill or the soft currency changes.
	/// </summary>
	public class BuildingScreenSkillButton : BuildingScreenSelectableUpgradeButtonBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenSkillButton: ";

		//-------------------------------------------------------------
		// Fields - Serialized.
		//-------------------------------------------------------------
		
		[SerializeField]
		private Image _SkillIcon;

		[SerializeField]
		private Transform _TimerParent;

		[SerializeField]
		private AnimatorConfigBase _AnimatorConfig = new AnimatorConfigBase();
		
		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------

		private TimerIndicatorUIManager _TimerIndicatorManager;
		/// <summary>
		/// Kept here because the animator ignores selection while inactive; UpdateState reapplies
		/// it.
		/// </summary>
		private bool _IsSelected;
		
		//-------------------------------------------------------------
		// Properties.
		//-------------------------------------------------------------
		
		protected override AnimatorConfigBase AnimatorConfig { get { return _AnimatorConfig; } }
		
		/// <summary>
		/// Stays null until Initialize runs in play mode; OnEnable and OnDisable skip all wiring
		/// while it is null.
		/// </summary>
		public SkillDataHandlerBase SkillData { get; private set; }

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="skillData">Skill data.</param>
		/// <param name="timerIndicatorManager">Timer indicator manager.</param>
		public void Initialize(SkillDataHandlerBase skillData, TimerIndicatorUIManager timerIndicatorManager)
		{
			// The icon is set even outside play mode so it can be previewed in the editor, but
			// SkillData is only stored while playing.
			_SkillIcon.sprite = skillData._SkillIcon;
			_TimerIndicatorManager = timerIndicatorManager;

			// With no timer parent assigned, the timer is attached to this button itself.
			if(_TimerParent == null)
			{
				_TimerParent = transform;
			}

			if(Application.isPlaying)
			{
				SkillData = skillData;
			}
		}
		
		/// <summary>
		/// Sets this instance selected or unselected.
		/// Uses change in animator.
		/// </summary>
		/// <param name="selected">Indiactets if instance should be selected.</param>
		public override void SetSelected(bool selected)
		{
			base.SetSelected(selected);
			// Recorded even when the animator call is skipped while inactive, so UpdateState can
			// restore it.
			_IsSelected = selected;
		}
		
		/// <summary>
		/// Updates state of this instance.
		/// </summary>
		public void UpdateState()
		{
			SetSelected(_IsSelected);
			SetUpgradeActive(SkillData.IsActivated);
			// The button stays shown as available once the skill is bought or its activation timer
			// is running, not only while it can still be afforded.
			SetUpgradeAvailable(SkillData.CanActivateSkill() || SkillData.IsActivated || SkillData.ActivatingTimer.IsTimerRunning());
			SetUpgradeLocked(SkillData.IsLocked());
			UpdateTimer();
		}

		protected void UpdateTimer()
		{
			// Runs on every UpdateState, so PlayTimer may be called repeatedly for the same
			// running timer.
			if(SkillData.ActivatingTimer.IsTimerRunning())
			{
				_TimerIndicatorManager.PlayTimer(_TimerParent, SkillData.ActivatingTimer);
			}
			else
			{
				_TimerIndicatorManager.StopTimer(_TimerParent);
			}
		}

		/// <summary>
		/// Called when enabled.
		/// </summary>
		protected void OnEnable()
		{
			// Subscriptions depend on SkillData; if Initialize runs after the object is enabled,
			// nothing is hooked until it is disabled and enabled again.
			if(SkillData != null)
			{
				SkillData._OnSkillActivated += OnSkillActivated;
				SkillData._OnPairedSkillActivated += OnSkillActivated;
				SkillData._OnSkillStartedActivating += OnSkillStartedActivating;
				SkillData._OnPairedSkillStaredActivating += OnSkillStartedActivating;
				GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged += OnSoftCurrencyChanged;

				// Refreshed on enable because state changes made while inactive never reached the
				// animator.
				UpdateState();
			}
		}

		/// <summary>
		/// Called when disabled.
		/// </summary>
		protected void OnDisable()
		{
			if(SkillData != null)
			{
				SkillData._OnSkillActivated -= OnSkillActivated;
				SkillData._OnPairedSkillActivated -= OnSkillActivated;
				SkillData._OnSkillStartedActivating -= OnSkillStartedActivating;
				SkillData._OnPairedSkillStaredActivating -= OnSkillStartedActivating;
				// Must mirror OnEnable exactly so no handler lingers on the shared player data.
				GameData.Get().PlayerDataHandler._OnSoftCurrencyChanged -= OnSoftCurrencyChanged;
			}
		}

		/// <summary>
		/// Called when skill is activated.
		/// </summary>
		/// <param name="activatedSkillData">Activated skill data.</param>
		private void OnSkillActivated(SkillDataHandlerBase activatedSkillData)
		{
			// UpdateState already calls UpdateTimer, so the timer is refreshed twice per event.
			UpdateTimer();
			UpdateState();
		}

		/// <summary>
		/// Called when skill started activating.
		/// </summary>
		/// <param name="activatedSkillData">Activated skill data.</param>
		private void OnSkillStartedActivating(SkillDataHandlerBase activatedSkillData)
		{
			UpdateTimer();
			UpdateState();
		}

		/// <summary>
		/// Called when player soft currency changes.
		/// Updates info.
		/// </summary>
		private void OnSoftCurrencyChanged(SoftCurrency newCurrencyValue, SoftCurrency oldCurrencyValue)
		{
			// Rebuilds only when the balance crosses the cost threshold; for example, with a cost
			// of 100, a change from 90 to 120 updates, but one from 120 to 150 does not.
			bool oldAllowed = SkillData._ActivateCostConfig._SoftCurrencyCost.IsLessOrEqual(oldCurrencyValue);
			bool newAllowed = SkillData._ActivateCostConfig._SoftCurrencyCost.IsLessOrEqual(newCurrencyValue);
				
			if(oldAllowed != newAllowed)
			{
				UpdateState();
			}
		}
	}
}
