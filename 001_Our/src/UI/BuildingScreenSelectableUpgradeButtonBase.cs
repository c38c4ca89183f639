/*
 * Drives an upgrade button's look through an Animator. Each setter writes one bool parameter and
 * then fires a shared state-change trigger, but only while the object is active in the hierarchy.
 * Subclasses supply the AnimatorConfigBase that holds the parameter names, and Awake hashes those
 * names into the same config object, so the setters need Awake to have run first. A click raises
 * _OnClicked with this button, then asks OnSetSelectedUI to select it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	public abstract class BuildingScreenSelectableUpgradeButtonBase : MonoBehaviour, ISelectableUI
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenSelectableUpgradeButtonBase: ";

		//-------------------------------------------------------------
		// Types.
		//-------------------------------------------------------------

		[System.Serializable]
		protected class AnimatorConfigBase
		{
			/// <summary>
			/// The hash fields are filled in Awake from the name strings below. They are not
			/// serialized, so they are computed again on each run instead of being stored with the
			/// component.
			/// </summary>
			[System.NonSerialized]
			public int _StateChangedTriggerNameHash;
			
			[System.NonSerialized]
			public int _ActiveBoolNameHash;
			
			[System.NonSerialized]
			public int _AvailableBoolNameHash;
			
			[System.NonSerialized]
			public int _SelectedBoolNameHash;

			[System.NonSerialized]
			public int _LockedBoolNameHash;

			[Tooltip("Triggered when state of button is change.")]
			[SerializeField]
			public string _StateChangedTriggerName = "Normal";

			[Tooltip("Set to true, if given upgrade is active - it's purchased and affects soldier, cover etc.")]
			[SerializeField]
			public string _ActiveBoolName = "upgrade_active";
			
			[Tooltip("Set to true if given upgrade is available - can be purchased.")]
			[SerializeField]
			public string _AvailableBoolName = "upgrade_available";

			[Tooltip("Set to true, if given upgrade is selected.")]
			[SerializeField]
			public string _SelectedBoolName = "upgrade_selected";

			[Tooltip("Set to true if given upgrade is unlocked.")]
			[SerializeField]
			public string _LockedBoolName = "upgrade_locked";
		}

		//-------------------------------------------------------------
		// Delegates and events.
		//-------------------------------------------------------------

		public delegate void OnClickedDelegate(BuildingScreenSelectableUpgradeButtonBase upgradeButton);

		/// <summary>
		/// Raised first on every click, before OnSetSelectedUI. It is skipped when no listener is
		/// attached.
		/// </summary>
		public OnClickedDelegate _OnClicked;

		//-------------------------------------------------------------
		// Fields - Serialized.
		//-------------------------------------------------------------

		[SerializeField]
		protected Animator _Animator;
		
		[SerializeField]
		protected Button _Button;
		
		/// <summary>
		/// Awake writes the computed hashes into the object this returns. A subclass should return
		/// the same serialized instance each time, as BuildingScreenSkillButton does, or the hashes
		/// are lost.
		/// </summary>
		protected abstract AnimatorConfigBase AnimatorConfig { get;}

		//-------------------------------------------------------------
		// Methods / interfaces ISelectableUI.
		//-------------------------------------------------------------

		/// <summary>
		/// Gets or sets OnSetSelectedUI delegate instance.
		/// </summary>
		/// <value>OnSetSelectedUI delegate instance.</value>
		public OnSetSelectedUIDelegate OnSetSelectedUI{ get; set; }


		/// <summary>
		/// Sets instance of this ui unit selected/unselected.
		/// </summary>
		/// <param name="selected">Indication if this instance should be selected.</param>
		public virtual void SetSelected(bool selected)
		{
			// Nothing changes while the object is inactive, so a caller must set the state again
			// after re-enabling. BuildingScreenSkillButton does this in OnEnable through
			// UpdateState.
			if(gameObject.activeInHierarchy)
			{
				_Animator.SetBool(AnimatorConfig._SelectedBoolNameHash, selected);
				// The bool is set before the trigger so that the transition the trigger starts
				// reads the new value.
				_Animator.SetTrigger(AnimatorConfig._StateChangedTriggerNameHash);
			}
		}

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------
		
		/// <summary>
		/// Toggles upgrade on/off.
		/// </summary>
		/// <param name="active">Indicates if this upgrade is active.</param>
		public void SetUpgradeActive(bool active)
		{
			if(gameObject.activeInHierarchy)
			{
				_Animator.SetBool(AnimatorConfig._ActiveBoolNameHash, active);
				_Animator.SetTrigger(AnimatorConfig._StateChangedTriggerNameHash);
			}
		}
		
		/// <summary>
		/// Toggles upgrade available on/off.
		/// </summary>
		/// <param name="available">Indicates if upgrade should be available.</param>
		public void SetUpgradeAvailable(bool available)
		{
			if(gameObject.activeInHierarchy)
			{
				_Animator.SetBool(AnimatorConfig._AvailableBoolNameHash, available);
				_Animator.SetTrigger(AnimatorConfig._StateChangedTriggerNameHash);
			}
		}
		
		/// <summary>
		/// Toggles locked indicator on/off.
		/// </summary>
		/// <param name="locked">Indicates if upgrade button is locked.</param>
		public void SetUpgradeLocked(bool locked)
		{
			if(gameObject.activeInHierarchy)
			{
				_Animator.SetBool(AnimatorConfig._LockedBoolNameHash, locked);
				_Animator.SetTrigger(AnimatorConfig._StateChangedTriggerNameHash);
			}
		}

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected void Awake()
		{
			// Hashing once here lets every setter pass an int instead of a string. All five hashes
			// must be ready before any setter is called.
			AnimatorConfig._StateChangedTriggerNameHash = Animator.StringToHash(AnimatorConfig._StateChangedTriggerName);
			AnimatorConfig._ActiveBoolNameHash = Animator.StringToHash(AnimatorConfig._ActiveBoolName);
			AnimatorConfig._AvailableBoolNameHash = Animator.StringToHash(AnimatorConfig._AvailableBoolName);
			AnimatorConfig._SelectedBoolNameHash = Animator.StringToHash(AnimatorConfig._SelectedBoolName);
			AnimatorConfig._LockedBoolNameHash = Animator.StringToHash(AnimatorConfig._LockedBoolName);
			
			// An Animator assigned in the Inspector takes precedence. Otherwise the one on this
			// GameObject is used.
			if(_Animator == null)
			{
				_Animator = GetComponent<Animator>();
			}
			
			if(_Button == null)
			{
				_Button = GetComponent<Button>();
			}
			
			// A Button must be assigned in the Inspector or present on this GameObject for the
			// click listener to be attached here.
			_Button.onClick.AddListener(OnButtonClicked);
		}

		/// <summary>
		/// Virtual so that subclasses can add to the click handling.
		/// </summary>
		protected virtual void OnButtonClicked()
		{
			if(_OnClicked != null)
			{
				_OnClicked(this);
			}
			
			// Passes true, so a click only ever selects this button and never deselects it.
			if(OnSetSelectedUI != null)
			{
				OnSetSelectedUI(this, true);
			}
		}
	}
}
