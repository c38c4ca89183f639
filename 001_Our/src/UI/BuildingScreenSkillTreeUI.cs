/*
 * Builds and refreshes a skill tree view on a building screen and drives the sibling
 * BuildingScreenSkillSelection panel. RebuildSkillTree lays out one level indicator per tree
 * level, with a connector between each neighbouring pair, and reuses objects created earlier. It
 * can also run from the editor context menu. While the screen is open, the class listens to skill,
 * elite status, building level and coin changes and refreshes either the whole view or only the
 * selected skill's panel. Clicking a skill button selects it, and the resulting selection event
 * refills the panel. Subclasses supply the game data and react to the selected skill's data.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(TimerIndicatorUIManager))]
	[RequireComponent(typeof(BuildingScreenSkillSelection))]
	[RequireComponent(typeof(BuildingScreenBase))]
	public abstract class BuildingScreenSkillTreeUI : MonoBehaviour
	{
		private const string TAG = "BuildingScreenSkillTreeUI: ";

		/// <summary>
		/// Container that receives the created indicators. Their sibling order inside it defines
		/// the layout.
		/// </summary>
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Transform), true)]
		protected string _SkillTreeParentComponentID = "skill_tree_parent";

		/// <summary>
		/// The optional IDs below default to empty. An empty ID skips the lookup and leaves the
		/// matching feature off.
		/// </summary>
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Animator), true)]
		protected string _BadgeAnimatorComponentID = string.Empty;
		
		[RequiredComponentIDAttribute(typeof(Text), true)]
		[SerializeField]
		protected string _SkillModificationTimeTextComponentID = string.Empty;

		[RequiredComponentIDAttribute(typeof(Transform), true)]
		[SerializeField]
		protected string _SkillModificationTimeParentComponentID = string.Empty;

		[RequiredComponentIDAttribute(typeof(Transform), true)]
		[SerializeField]
		protected string _SkillModificationInProgressParentComponentID = string.Empty;

		[SerializeField]
		private SkillLevelDataIndicatorUI _SkillLevelDataIndicatorUIPrefab;
		[FormerlySerializedAs("_PaddingBetweenSkillLines")]
		[SerializeField]
		private SkillBetweenLevelIndicatorUI _SkillBetweenLevelIndicatorPrefab;

		[SerializeField]
		private bool _SelectFirstSkillWhenOpened = false;

		/// <summary>
		/// Indicators created so far. They are serialized so that objects built in the editor are
		/// reused by later rebuilds instead of being created again.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private List<SkillLevelDataIndicatorUI> _CreatedSkillLevelDataIndicators;
		[SerializeField]
		[HideInInspector]
		private List<SkillBetweenLevelIndicatorUI> _CreatedSkillBetweenLevelIndicators;

		/// <summary>
		/// _UnlockedEliteStatus fires on every full refresh while elite status is unlocked.
		/// _UnlockedEliteStatusNow fires only when the unlock event arrives while the screen is
		/// open.
		/// </summary>
		[Serializable]
		private class BadgeAnimatorController : GUIAnimatorControllerBase
		{
			public GUIAnimatorTriggerProperty _UnlockedEliteStatus = new GUIAnimatorTriggerProperty("UnlockedEliteStatus");
			public GUIAnimatorTriggerProperty _UnlockedEliteStatusNow = new GUIAnimatorTriggerProperty("UnlockedEliteStatusNow");

			protected override void RegisterProperties()
			{
				AddProperty(_UnlockedEliteStatus);
				AddProperty(_UnlockedEliteStatusNow);
			}
		}

		[SerializeField]
		private BadgeAnimatorController _BadgeAnimatorController = new BadgeAnimatorController();

		private Transform _SkillTreeParent;
		private Animator _BadgeAnimator;
		private Text _SkillModificationTimeText;
		private Transform _SkillModificationTimeParent;
		private Transform _SkillModificationInProgressParent;

		private NewRequiredComponentsWithID _NewComponentsWithID;

		private IGameDataWithSkillTree _GameDataWithSkillTree;
		private SkillTree _SkillTree;
		private BuildingScreenBase _BuildingScreen;
		private BuildingScreenSkillSelection _BuildingScreenSkillSelection;
		private TimerIndicatorUIManager _TimerIndicatorManager;

		protected abstract IGameDataWithSkillTree GetGameDataWithSkillTree();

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
		/// Resolves the tree container in every case, and each optional element only when its ID is
		/// set. Otherwise that field stays null.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			_SkillTreeParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillTreeParentComponentID);
			if (!_BadgeAnimatorComponentID.IsEmptyOrNull())
			{
				_BadgeAnimator = NewComponentsWithID.GetRegisteredComponent<Animator>(_BadgeAnimatorComponentID);
			}
			if (!_SkillModificationTimeTextComponentID.IsEmptyOrNull())
			{
				_SkillModificationTimeText = NewComponentsWithID.GetRegisteredComponent<Text>(_SkillModificationTimeTextComponentID);
			}
			if (!_SkillModificationTimeParentComponentID.IsEmptyOrNull())
			{
				_SkillModificationTimeParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillModificationTimeParentComponentID);
			}
			if (!_SkillModificationInProgressParentComponentID.IsEmptyOrNull())
			{
				_SkillModificationInProgressParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_SkillModificationInProgressParentComponentID);
			}
		}

		protected abstract void OnIndicateSkillDataChange(SkillDataHandlerBase skillDataBase);

		/// <summary>
		/// Null when nothing is selected or when the selection is not a BuildingScreenSkillButton.
		/// </summary>
		protected BuildingScreenSkillButton SelectedSkillButton
		{
			get { return _BuildingScreenSkillSelection.SelectedObject as BuildingScreenSkillButton; }
		}

		private SkillDataHandlerBase SelectedSkill
		{
			get { return SelectedSkillButton.SkillData; }
		}

		/// <summary>
		/// Outside play mode, Awake has not run. References and components are therefore gathered
		/// first, and the game data is asked to rebuild its tree.
		/// </summary>
		[ContextMenu("RebuildSkillTree")]
		public void RebuildSkillTree()
		{

			if (!(Application.isPlaying))
			{
				UpdateReferences();
				UpdateComponentsWithID();
				_GameDataWithSkillTree.RebuildSkillTree();
			}
			
			// Entries whose objects were destroyed compare equal to null in Unity. They are
			// dropped so that the index-based reuse below stays aligned.
			_CreatedSkillLevelDataIndicators.RemoveAll(val => val == null);
			_CreatedSkillBetweenLevelIndicators.RemoveAll(val => val == null);

			// Walks the levels from the end of LevelSkillList to its start. Level indicators take
			// even sibling indices and connectors take odd ones. With entries A, B, C the layout
			// is C (0), connector (1), B (2), connector (3), A (4).
			for (int i = 0; i < _SkillTree.LevelSkillList.Count; i++)
			{
				SkillTree.LevelData levelData = _SkillTree.LevelSkillList[_SkillTree.LevelSkillList.Count - i - 1];

				if (i > 0)  {
					SkillTree.LevelData levelDataAbove = _SkillTree.LevelSkillList[_SkillTree.LevelSkillList.Count - i];
					// Reuses the connector stored at position i - 1 if there is one. Otherwise it
					// instantiates one from the prefab and appends it.
					var betweenLevelIndicator = _CreatedSkillBetweenLevelIndicators.Count > (i - 1) ? _CreatedSkillBetweenLevelIndicators[i - 1] : null;
					if (betweenLevelIndicator == null)
					{
						var go = OurPrefabUtils.Instatiate(_SkillBetweenLevelIndicatorPrefab.gameObject) as GameObject;
						betweenLevelIndicator = go.GetComponent<SkillBetweenLevelIndicatorUI>();
						_CreatedSkillBetweenLevelIndicators.Add(betweenLevelIndicator);
					}
					betweenLevelIndicator.transform.SetParent(_SkillTreeParent, false);
					betweenLevelIndicator.transform.SetSiblingIndex(i * 2 - 1);
					// The first argument is the Level of the entry placed just before this one in
					// the layout, and the second is the Level of the current entry.
					betweenLevelIndicator.Initialize(levelDataAbove.Level, levelData.Level);
				}

				var indicator = _CreatedSkillLevelDataIndicators.Count > i ? _CreatedSkillLevelDataIndicators[i] : null;
				if (indicator == null)
				{
					var go = OurPrefabUtils.Instatiate(_SkillLevelDataIndicatorUIPrefab.gameObject) as GameObject;
					indicator = go.GetComponent<SkillLevelDataIndicatorUI>();
					_CreatedSkillLevelDataIndicators.Add(indicator);
				}
				indicator.transform.SetParent(_SkillTreeParent, false);
				indicator.transform.SetSiblingIndex(i * 2);
				indicator.Initialize(levelData, _TimerIndicatorManager);
				// Click forwarding is wired only in play mode, so editor rebuilds attach no
				// runtime handlers.
				if (Application.isPlaying)
				{
					indicator._OnSkillButtonClicked += OnSkillButtonClicked;
				}
			}

			// Trims surplus objects from the end of each list. A tree with no levels needs zero
			// connectors rather than minus one. Edit mode uses DestroyImmediate because Destroy is
			// not allowed outside play mode.
			int desiredIndicatorCount = _SkillTree.LevelSkillList.Count;
			int desiredBetweenIndicatorCount = Mathf.Max(0, desiredIndicatorCount - 1);
			while (_CreatedSkillLevelDataIndicators.Count > desiredIndicatorCount)
			{
				if (Application.isPlaying)
				{
					Destroy(_CreatedSkillLevelDataIndicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_CreatedSkillLevelDataIndicators.Last().gameObject);
				}
				_CreatedSkillLevelDataIndicators.RemoveLast();
			}
			while (_CreatedSkillBetweenLevelIndicators.Count > desiredBetweenIndicatorCount)
			{
				if (Application.isPlaying)
				{
					Destroy(_CreatedSkillBetweenLevelIndicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_CreatedSkillBetweenLevelIndicators.Last().gameObject);
				}
				_CreatedSkillBetweenLevelIndicators.RemoveLast();
			}
		}

		protected void Awake()
		{
			// Components and references are resolved before the subscriptions, because the
			// subscriptions dereference _BuildingScreen and _BuildingScreenSkillSelection.
			UpdateComponentsWithID();
			UpdateReferences();
			_BuildingScreen._OnScreenOpening += OnScreenOpening;
			_BuildingScreen._OnScreenClosed += OnScreenClosed;
			_BuildingScreenSkillSelection._OnSelectionChanged += OnSelectedObjectChanged;
			if (_BadgeAnimator != null)
			{
				_BadgeAnimatorController.Initialize(_BadgeAnimator);
			}
		}

		protected void Start()
		{
			// Runs after this object's Awake, so the tree and the container gathered there are
			// available.
			RebuildSkillTree();
		}

		/// <summary>
		/// Reads the sibling components and the subclass's game data. _SkillTree is taken from that
		/// data, so GetGameDataWithSkillTree must return a usable object at this point.
		/// </summary>
		protected void UpdateReferences()
		{
			_BuildingScreen = GetComponent<BuildingScreenBase>();
			_TimerIndicatorManager = GetComponent<TimerIndicatorUIManager>();
			_GameDataWithSkillTree = GetGameDataWithSkillTree();
			_BuildingScreenSkillSelection = GetComponent<BuildingScreenSkillSelection>();
			_SkillTree = _GameDataWithSkillTree.SkillTree;
		}

		/// <summary>
		/// Full refresh: all indicators, then the selected skill panel, then the persistent badge
		/// trigger when elite status is unlocked.
		/// </summary>
		protected void UpdateGUI()
		{
			UpdateIndicators();
			UpdateSelectedSkillRelatedGUI();
			if (_SkillTree.EliteStatusUnlocked && _BadgeAnimator != null)
			{
				_BadgeAnimatorController._UnlockedEliteStatus.SetTrigger();
			}
		}

		protected void UpdateSelectedSkillRelatedGUI()
		{
			var skillButton = SelectedSkillButton;
			// Acts only on skill buttons whose data belongs to this screen's tree. Otherwise the
			// panel keeps what it already shows.
			if (skillButton != null && skillButton.SkillData.ParentGameData.SkillTree == _SkillTree)
			{
				// State priority: already activated wins, then able to activate, then activation
				// in progress, and anything else cannot be upgraded.
				BuildingScreenSkillSelection.UpgradeState upgradeState;
				if (skillButton.SkillData.IsActivated)
				{
					upgradeState = BuildingScreenSkillSelection.UpgradeState.AlreadyUpgraded;
				}
				else if (skillButton.SkillData.CanActivateSkill())
				{
					upgradeState = BuildingScreenSkillSelection.UpgradeState.CanUpgrade;
				}
				else if (skillButton.SkillData.IsActivatingInProgress())
				{
					upgradeState = BuildingScreenSkillSelection.UpgradeState.IsUpgrading;
				}
				else
				{
					upgradeState = BuildingScreenSkillSelection.UpgradeState.CannotUpgrade;
				}

				// Label priority differs from the state order. An activation in progress comes
				// before the paired-skill check. A skill whose paired skill is active is offered
				// as a retrain, and any other skill as a purchase.
				string upgradeButtonLabel;
				if (skillButton.SkillData.IsActivated)
				{
					upgradeButtonLabel = Localisation.Get().GetString("SKILL_IS_ALREADY_ACTIVE");
				}
				else if (skillButton.SkillData.IsActivatingInProgress())
				{
					upgradeButtonLabel = Localisation.Get().GetString("SKILL_IS_ACTIVATING");
				}
				else if (skillButton.SkillData.IsPairedSkillActivated())
				{
					upgradeButtonLabel = Localisation.Get().GetString("RETRAIN_SKILL");
				}
				else
				{
					upgradeButtonLabel = Localisation.Get().GetString("PURCHASE_SKILL");
				}
				
				// Passing skillButton, the current selection, satisfies the identity check. The
				// lambda captures this button, so a later click activates the skill that was
				// selected at the last configuration.
				_BuildingScreenSkillSelection.UpdateConfiguration(
					skillButton,
					Localisation.Get().GetString(skillButton.SkillData._SkillNameLocKey),
					Localisation.Get().GetString(skillButton.SkillData._SkillDescriptionLocKey),
					skillButton.SkillData._ActivateCostConfig._SoftCurrencyCost,
					upgradeState,
					() => skillButton.SkillData.ActivateSkill(),
					upgradeButtonLabel
					);

				if (SelectedSkill != null)
				{
					if (_SkillModificationTimeParent != null)
					{
						// The time panel is shown only for a retrain without elite status. During
						// an activation it stays visible only when there is no separate
						// in-progress panel to replace it.
						_SkillModificationTimeParent.gameObject.SetActive(
							!_SkillTree.EliteStatusUnlocked
							&& !SelectedSkill.IsActivated
							&& SelectedSkill.IsPairedSkillActivated()
							&& (!SelectedSkill.IsActivatingInProgress()
							|| _SkillModificationInProgressParent == null)
						);
					}
					if (_SkillModificationInProgressParent != null)
					{
						_SkillModificationInProgressParent.gameObject.SetActive(
							SelectedSkill.IsActivatingInProgress()
						);
					}
					if (_SkillModificationTimeText != null)
					{
						// With elite status unlocked, the time is shown as zero.
						_SkillModificationTimeText.text = GenericTimeFormatter.FormatStatic(!_SkillTree.EliteStatusUnlocked ? SelectedSkill._TimeToActivate : 0);
					}
				}

				// Lets the subclass react to the selected skill's data after each refresh.
				OnIndicateSkillDataChange(skillButton.SkillData);
			}
		}

		protected void UpdateIndicators()
		{
			for (int i = 0; i < _CreatedSkillLevelDataIndicators.Count; i++)
			{
				_CreatedSkillLevelDataIndicators[i].UpdateIndicator();
			}
			for (int i = 0; i < _CreatedSkillBetweenLevelIndicators.Count; i++)
			{
				_CreatedSkillBetweenLevelIndicators[i].UpdateIndicator(_GameDataWithSkillTree.CurrentLevel);
			}
		}

		/// <summary>
		/// Every subscription made here is undone, one for one, in OnScreenClosed. Overrides that
		/// skip the base call leave that pair unbalanced. The last created indicator holds the
		/// first entry of LevelSkillList and sits at the end of the layout.
		/// </summary>
		protected virtual void OnScreenOpening()
		{
			_SkillTree._OnSkillActivated += OnSkillActivated;
			_SkillTree._OnSkillStartedActivating += OnSkillStartedActivating;
			_SkillTree._OnEliteStatusUnlocked += OnEliteStatusUnlocked;
			_BuildingScreen.BuildingDataBase._OnBuildingLevelChanged += OnBuildingLevelChanged;
			GameData.Get().PlayerDataHandler._OnCoinsChanged += OnSoftCurrencyChanged;
			if (_SelectFirstSkillWhenOpened && !_CreatedSkillLevelDataIndicators.IsEmptyOrNull())
			{
				_BuildingScreenSkillSelection.Select(_CreatedSkillLevelDataIndicators.Last().SkillAButton);
			}
			UpdateGUI();
		}

		protected virtual void OnScreenClosed()
		{
			_SkillTree._OnSkillActivated -= OnSkillActivated;
			_SkillTree._OnSkillStartedActivating -= OnSkillStartedActivating;
			_SkillTree._OnEliteStatusUnlocked -= OnEliteStatusUnlocked;
			_BuildingScreen.BuildingDataBase._OnBuildingLevelChanged -= OnBuildingLevelChanged;
			GameData.Get().PlayerDataHandler._OnCoinsChanged -= OnSoftCurrencyChanged;
		}

		protected virtual void OnSkillButtonClicked(BuildingScreenSelectableUpgradeButtonBase skillButton)
		{
			_BuildingScreenSkillSelection.Select(skillButton);
		}

		/// <summary>
		/// A level change can alter the lock state of every indicator, so it triggers the full
		/// refresh. The skill and coin handlers below refresh only the selected skill panel.
		/// </summary>
		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			UpdateGUI();
		}

		private void OnSkillActivated(SkillDataHandlerBase activatedSkillData)
		{
			UpdateSelectedSkillRelatedGUI();
		}

		private void OnSkillStartedActivating(SkillDataHandlerBase activatedSkillData)
		{
			UpdateSelectedSkillRelatedGUI();
		}

		private void OnSoftCurrencyChanged(int newCurrencyValue, int oldCurrencyValue)
		{
			UpdateSelectedSkillRelatedGUI();
		}

		private void OnSelectedObjectChanged(ISelectableUI selectedObject)
		{
			UpdateSelectedSkillRelatedGUI();
		}

		/// <summary>
		/// Plays the immediate unlock animation. The persistent badge trigger is handled by
		/// UpdateGUI.
		/// </summary>
		private void OnEliteStatusUnlocked()
		{
			if (_BadgeAnimator != null)
			{
				_BadgeAnimatorController._UnlockedEliteStatusNow.SetTrigger();
			}
		}
	}
}
