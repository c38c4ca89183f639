/*
 * Three components drive an item selection screen. An available indicator shows an item in a list
 * with a select button, and refuses selection for units with none remaining. A selected indicator
 * shows the item in a slot with an unselect button and a "visible" animator bool. A transition
 * handler on the available indicator clones its own GameObject into a hidden duplica under another
 * parent. On selection the duplica flies from the available icon to the selected indicator's world
 * position, and on unselection it flies back. Its animation events enable or disable the original
 * icon and fade in the selected one. The handler reaches both indicators only through the nested
 * ISelectableIndicator and ISelectedIndicator interfaces. Initialize must run on the available
 * indicator before selection calls go to its handler.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

namespace Our.UI
{
	//==============================
	//ItemSelectionScreenBaseAvailableItemIndicator
	[RequireComponent(typeof(ItemSelectionScreenBaseIndicatorTransitionHandler))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ItemSelectionScreenBaseAvailableItemIndicator : MonoBehaviour, ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator
	{
		//==============================
		//DELEGATES
		public delegate void OnSelectItemButtonClickedDelegate(ItemSelectionScreenBaseAvailableItemIndicator selectedAvailableItemIndicator);

		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "ItemSelectionScreenBaseAvailableItemIndicator: ";

		private GuiDataComponentBase _IndicatedItemGuiData;
		private Button _SelectButton;
		private NewRequiredComponentsWithID _NewComponentsWithID;
    	
		//==============================
		//PUBLIC MEMBERS
		public OnSelectItemButtonClickedDelegate _OnSelectItemButtonClicked;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(GuiDataComponentBase), true)]
		private string _IndicatedItemGuiDataComponentID="indicated_item_gui_data";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button), true)]
		protected string _SelectButtonComponentId = "select_button";

		//==============================
		//PROPERTIES
		void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator.SetSelectableIndicatorEnabled(bool enabled)
		{
			// Even when told to enable, an item with no remaining units stays disabled, so
			// animation events re-enabling the icon cannot enable an empty unit.
			if(!HasEnoughAvailableUnits())
			{
				enabled = false;
			}

			IsSelectButtonEnabled = enabled;
			if(SelectableItemGuiData!=null)
			{
				// The item's selected look is the inverse of enabled, so a disabled available icon
				// is drawn as selected.
				SelectableItemGuiData.SetSelected(!enabled);
			}
		}

		ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectableIndicator.SelectedIndicator 
		{ get{ return SelectedItemIndicator; }}

		protected NewRequiredComponentsWithID NewComponentsWithID
		{ 
			get 
			{
				if(_NewComponentsWithID == null)
				{
					// Looked up lazily and added when missing, so this also works when Initialize
					// runs in the editor before Awake.
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_IndicatedItemGuiData = NewComponentsWithID.GetRegisteredComponent<GuiDataComponentBase>(_IndicatedItemGuiDataComponentID);
			_SelectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SelectButtonComponentId);
		}
		protected ISelectableUI SelectableItemGuiData
		{ 
			get{ return _IndicatedItemGuiData as ISelectableUI; }
		}

        public bool IsSelectButtonEnabled
        { get; private set; }

		public ItemSelectionScreenBaseSelectedItemIndicator SelectedItemIndicator
		{ get; private set; }

		public ItemSelectionScreenBaseIndicatorTransitionHandler SelectableIndicatorTransitionHandler
		{ get; private set; }

		//==============================
		//PUBLIC & PROTECTED METHODS
		public void Initialize(object availableItemData, ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator, Transform parentForAnimatedDuplica)
		{
			// In edit mode Awake does not run, so the components found by ID are resolved here. In
			// play mode Awake has already done it.
			if(!Application.isPlaying)
			{ UpdateComponentsWithID(); }

			SelectableIndicatorTransitionHandler = gameObject.GetComponent<ItemSelectionScreenBaseIndicatorTransitionHandler>();
			SelectedItemIndicator = selectedItemIndicator;
			// The GUI data component must resolve, or this call throws.
			_IndicatedItemGuiData.SetData(availableItemData);

			// The handler creates its animated duplica here, so each Initialize replaces any
			// earlier clone.
			SelectableIndicatorTransitionHandler.Initialize(this, parentForAnimatedDuplica);
            // A non-unit item always starts enabled. A unit starts enabled only with at least one
            // remaining.
            IsSelectButtonEnabled = HasEnoughAvailableUnits();
			if(Application.isPlaying && SelectableItemGuiData!=null)
			{
				SelectableItemGuiData.SetSelected(!IsSelectButtonEnabled);
			}
		}

		//==============================
		//PRIVATE AND SERIALIZED METHODS
		protected void Awake()
		{
			UpdateComponentsWithID();
			_SelectButton.onClick.AddListener(OnSelectItemButtonClicked);
		}

		private bool HasEnoughAvailableUnits()
		{
            SpawnableUnitGuiData spawnableUnitData = _IndicatedItemGuiData as SpawnableUnitGuiData;
            // Only SpawnableUnitGuiData items are limited: RemainingUnits of 0 gives false and 1
            // gives true. Any other data always counts as enough.
            if(spawnableUnitData!=null && spawnableUnitData.SpawnableUnit.RemainingUnits<1)
            {
                // Not enough available units.
                return false;
            }
            return true;
        }

		private void OnSelectItemButtonClicked()
		{
            // While disabled, a click never notifies listeners and only shows a warning.
            if(IsSelectButtonEnabled)
            {
                if(_OnSelectItemButtonClicked != null)
                {
                    _OnSelectItemButtonClicked(this);
                }
            }
            else
            {
                // Select button is disabled.
                if(_IndicatedItemGuiData!=null && _IndicatedItemGuiData is SpawnableUnitGuiData)
                {
                    SpawnableUnitGuiData spawnableUnitData = _IndicatedItemGuiData as SpawnableUnitGuiData;
                    // A soldier gets the heal message and a cover gets the build message. Other
                    // unit types show nothing, and data that is not a unit gets the generic
                    // message.
                    if(spawnableUnitData.SpawnableUnit is SoldierDataHandlerBase)
                    {
                        // It's soldier. User has to heal soldier. 
                        SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_HEAL_SOLDIERS"));
                    }
                    else if(spawnableUnitData.SpawnableUnit is CoverDataHandlerBase)
                    {
                        // It's cover. User has to build new cover.
                        SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_BUILD_COVERS"));            
                    }
                }
                else
                {
                    // Unknown reason. 
                    SimpleMessagePopup.Get().ShowWarning(Localisation.Get().GetString("SELECTION_SCREEN_NOT_ENOUGH_UNITS"));
                }
            }
		}
	}
	//==============================


	//==============================
	//ItemSelectionScreenBaseSelectedItemIndicator
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(SpringTransformTransition))]
	public class ItemSelectionScreenBaseSelectedItemIndicator : MonoBehaviour, ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator
	{
		//==============================
		//DELEGATES
		public delegate void OnUnselectButtonClickedDelegate(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator);
		public delegate void OnSelectionStateChangedDelegate(ItemSelectionScreenBaseSelectedItemIndicator selectedItemIndicator);

		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "ItemSelectionScreenBaseSelectedItemIndicator: ";
    	
    	private GuiDataComponentBase _IndicatedItemGuiData;
	    private Button _UnselectButton;
	    private NewRequiredComponentsWithID _NewComponentsWithID;

		//==============================
		//PUBLIC MEMBERS
		public OnUnselectButtonClickedDelegate _OnUnselectButtonClicked;
		public OnSelectionStateChangedDelegate _OnSelectionStateChanged;

		/// <summary>
		/// Reset by Initialize, so the first SetSlot snaps into place and later ones animate from
		/// the current spot.
		/// </summary>
		private bool _IsMovedToSlot;

		[RequiredComponentIDAttribute(typeof(GuiDataComponentBase), true)]
		[SerializeField]
		private string _IndicatedItemGuiDataComponentID="indicated_item_gui_data";
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Button), true)]
		protected string _UnselectButtonComponentId = "unselect_button";
		[SerializeField]
		private AnimatorController _AnimatorController=new AnimatorController();

		//==============================
		//PROPERTIES
		void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator.SetIndicatorSelected(bool selected)
		{
			// The state is stored before listeners are called, so _OnSelectionStateChanged reads
			// the new IsSelected.
			IsSelected = selected;
			if(SelectableItemGuiData!=null)
			{
				SelectableItemGuiData.SetSelected(IsSelected);
			}
			if(_OnSelectionStateChanged!=null)
			{
				_OnSelectionStateChanged(this);
			}
		}

		void ItemSelectionScreenBaseIndicatorTransitionHandler.ISelectedIndicator.SetIndicatorVisible(bool visible)
		{
			_AnimatorController._Visible.SetValue(visible);
		}

		protected NewRequiredComponentsWithID NewComponentsWithID
		{ 
			get 
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		private void UpdateComponentsWithID()
		{
			_IndicatedItemGuiData = NewComponentsWithID.GetRegisteredComponent<GuiDataComponentBase>(_IndicatedItemGuiDataComponentID);
			_UnselectButton = NewComponentsWithID.GetRegisteredComponent<Button>(_UnselectButtonComponentId);
		}

		public SpringTransformTransition SlotTransitionAnimation
		{get; private set;}

		public bool IsSelected
		{ get; private set; }

		/// <summary>
		/// Returns the data passed to Initialize, read back from the GUI data component.
		/// </summary>
		public System.Object IndicatedObject
		{ get{ return _IndicatedItemGuiData.Data; }}

		protected ISelectableUI SelectableItemGuiData
		{ 
			get{ return _IndicatedItemGuiData as ISelectableUI; }
		}

		private RectTransform RectTransform
		{ get{ return transform.GetRectTransform(); }}

		//==============================
		//PUBLIC & PROTECTED METHODS
		public void Initialize(System.Object availableItemData)
		{
			if(!Application.isPlaying)
			{ UpdateComponentsWithID(); }

			SlotTransitionAnimation = gameObject.GetComponent<SpringTransformTransition>();
			_IndicatedItemGuiData.SetData(availableItemData);
			if(Application.isPlaying && SelectableItemGuiData!=null)
			{
				SelectableItemGuiData.SetSelected(false);
			}
			_IsMovedToSlot = false;
			// Starts hidden; the handler's Animator_FadeInSelectedIcon event later sets it
			// visible.
			_AnimatorController._Visible.SetValue(false);
		}

		public void SetSlot(SelectedIndicatorSlot parentSlot)
		{
			// The local position that MirrorTransform produces becomes the spring's destination.
			// On the first call the indicator stays there. On later calls it is put back to its
			// old spot so the spring moves it. For example, moving from a slot at (100,0) to one
			// at (200,0) restores (100,0) and springs to (200,0).
			Vector3 currentUnitIconLocalPosition = RectTransform.localPosition;
			RectTransform.MirrorTransform(parentSlot.UnitIconParent);
			Vector3 newUnitIconLocalPosition = RectTransform.localPosition;
			if(!_IsMovedToSlot)
			{
				_IsMovedToSlot = true;
			}
			else
			{
				RectTransform.localPosition = currentUnitIconLocalPosition;
			}
			
			SlotTransitionAnimation.TransitionLocalPosition = true;
			SlotTransitionAnimation.DestinationPosition = newUnitIconLocalPosition;
		}

		public void Animator_OnFadedOut()
		{
			_AnimatorController._Visible.SetValue(false);
		}

		//==============================
		//PRIVATE AND SERIALIZED METHODS
		protected void Awake()
		{
			UpdateComponentsWithID();
			// The Animator is guaranteed by RequireComponent.
			_AnimatorController.Initialize(gameObject.GetComponent<Animator>());
			_UnselectButton.onClick.AddListener(OnUnselectButtonClicked);
		}

		private void OnUnselectButtonClicked()
		{
			if(_OnUnselectButtonClicked != null)
			{
				_OnUnselectButtonClicked(this);
			}
		}

		//==============================
		//NESTED TYPES
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			//PROPERTIES
			public GUIAnimatorBoolProperty _Visible = new GUIAnimatorBoolProperty("visible");

			//METHODS
			protected override void RegisterProperties ()
			{
				base.AddProperty (_Visible);
			}
		}
	}
	//==============================


	//==============================
    // ItemSelectionScreenBaseIndicatorTransitionHandler
	[RequireComponent(typeof(TransformTransition))]
	[RequireComponent(typeof(Animator))]
	public class ItemSelectionScreenBaseIndicatorTransitionHandler : MonoBehaviour 
    {
		//==============================
		//INTERFACES
		public interface ISelectableIndicator
		{
			ISelectedIndicator SelectedIndicator
			{ get;}
			void SetSelectableIndicatorEnabled(bool enabled);
		}

		public interface ISelectedIndicator
		{
			void SetIndicatorSelected(bool selected);
			void SetIndicatorVisible(bool selected);
			/// <summary>
			/// These match Component.transform and the public SlotTransitionAnimation property, so
			/// the selected indicator satisfies them without extra code.
			/// </summary>
			Transform transform{ get; }
			SpringTransformTransition SlotTransitionAnimation{ get; }
		}

		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "ItemSelectionScreenBaseIndicatorTransitionHandler: ";

		private Animator _Animator;
		private TransformTransition _SelectedIconTransfromTransition;
		private ISelectableIndicator _SelectableIndicator;
		/// <summary>
		/// Set only on the original, by Initialize. On the clone it stays null because Instantiate
		/// does not copy this unserialized field, and the select and unselect methods use that to
		/// tell the two apart.
		/// </summary>
		private ItemSelectionScreenBaseIndicatorTransitionHandler _AnimatedDuplica;
    	
    	//==============================
		//PUBLIC MEMBERS
		[SerializeField]
		private AnimatorController _AnimatorController = new AnimatorController();

		//==============================
		//PROPERTIES
        private RectTransform RectTransform
		{ get{ return transform.GetRectTransform(); }}

		private ISelectedIndicator SelectedIndicator
        {
			// Valid only after Initialize or InitializeDuplica has set _SelectableIndicator.
			get{ return _SelectableIndicator.SelectedIndicator; }
        }

		public void Initialize(ISelectableIndicator parentItemIcon, Transform parentForDuplica)
		{
			InitializeBase(parentItemIcon);
            // The original never moves itself; only the duplica runs the transform transition.
            _SelectedIconTransfromTransition.enabled = false;
			// Any earlier clone is destroyed first, so re-initializing leaves exactly one.
			DestroyAnimatedDuplica();

			GameObject animatedDuplicaGameObject = GameObject.Instantiate(gameObject) as GameObject;
			_AnimatedDuplica = animatedDuplicaGameObject.GetOrAddComponent<ItemSelectionScreenBaseIndicatorTransitionHandler>();
			// The clone shares the original's ISelectableIndicator, so its animation events enable
			// or disable the original icon and not the copy.
			_AnimatedDuplica.InitializeDuplica(_SelectableIndicator);

			_AnimatedDuplica.RectTransform.SetParent(parentForDuplica, false);
			// Placed under parentForDuplica at the original's place and kept inactive until a
			// selection starts.
			_AnimatedDuplica.RectTransform.MirrorTransform(RectTransform);
			_AnimatedDuplica.gameObject.SetActive(false);
		}
		private void InitializeDuplica(ISelectableIndicator parentItemIcon)
		{
			InitializeBase(parentItemIcon);
			_SelectedIconTransfromTransition.enabled = true;
			if(SelectedIndicator!=null)
			{
                // Removing before adding keeps one subscription across repeated calls. On every
                // spring update of the selected indicator, the end point is recomputed so the
                // flying icon follows a slot that is still moving.
                SelectedIndicator.SlotTransitionAnimation._OnSpringTransformTransitionUpdate -= OnSlotTransitionAnimationUpdate;
                SelectedIndicator.SlotTransitionAnimation._OnSpringTransformTransitionUpdate += OnSlotTransitionAnimationUpdate;
			}
        }

		private void InitializeBase(ISelectableIndicator parentItemIcon)
		{
			_SelectableIndicator = parentItemIcon;
			_SelectedIconTransfromTransition = gameObject.GetOrAddComponent<TransformTransition>();
			_SelectedIconTransfromTransition.enabled = false;
        }

		//==============================
		//PUBLIC AND SERIALIZED CALLBACK METHODS

		public void SelectIndicatedItem()
		{
			if(_AnimatedDuplica != null)
			{
				// On the original, the selected indicator is marked first, then the clone is
				// re-aligned to the original's current place before it starts.
				SelectedIndicator.SetIndicatorSelected(true);
				_AnimatedDuplica.RectTransform.MirrorTransform(RectTransform);
				_AnimatedDuplica.SelectIndicatedItem();
			}
			else
			{
				// On the clone, the flight runs from its own world position to the selected
				// indicator's world position. World space is used because the two have different
				// parents.
				gameObject.SetActive(true);

				_SelectedIconTransfromTransition.BeginValue = RectTransform.position;
				_SelectedIconTransfromTransition.TransitionLocalPosition = false;

				UpdateSelectedIconSlotPosition();
				_AnimatorController._MoveToSelectedIcon.SetTrigger();
			}
		}

		public void UnselectIndicatedItem()
		{
			if(_AnimatedDuplica != null)
			{
				// The selected indicator is deselected and hidden at once, before the clone
				// animates back.
				SelectedIndicator.SetIndicatorSelected(false);
				SelectedIndicator.SetIndicatorVisible(false);
				_AnimatedDuplica.UnselectIndicatedItem();
			}
			else
			{
				gameObject.SetActive(true);

				// BeginValue is not set here, so the return reuses the start point from the last
				// SelectIndicatedItem.
				UpdateSelectedIconSlotPosition();
				_AnimatorController._MoveFromSelectedIcon.SetTrigger();
			}
		}

		// Functions for registering to the Animation events: 
		public void Animator_SetParentIconEnabled()
		{
			// Raised on the clone, but it acts on the original available indicator through the
			// shared reference.
			_SelectableIndicator.SetSelectableIndicatorEnabled(true);
		}
		
		public void Animator_SetParentIconDisabled()
		{
			_SelectableIndicator.SetSelectableIndicatorEnabled(false);
		}

		public void Animator_FinishedTransitionToSelectedIcon()
		{
		}

		private IEnumerator Animator_FinishedTransitionFromSelectedIcon()
		{
			// As a coroutine it waits one frame, then deactivates the clone and re-enables the
			// original icon.
			yield return null;
			gameObject.SetActive(false);
			_SelectableIndicator.SetSelectableIndicatorEnabled(true);
		}

		public void Animator_FadeInSelectedIcon()
		{
			// An available indicator may have no selected counterpart, in which case nothing is
			// faded in.
			if(SelectedIndicator!=null)
			{
				SelectedIndicator.SetIndicatorVisible(true);
			}
		}
		//==============================

		//==============================
		// PROTECTED AND SERIALIZED METHODS
		protected void Awake()
		{
			_Animator = gameObject.GetOrAddComponent<Animator>();
			_Animator.enabled = false;
			_AnimatorController.Initialize(_Animator);
		}

		protected void OnDestroy()
		{
			// The clone lives under another parent and would outlive the original, so it is
			// destroyed here as well.
			DestroyAnimatedDuplica();
		}

		private void UpdateSelectedIconSlotPosition()
		{
			// EndValue is a world position, matching the world-space BeginValue set in
			// SelectIndicatedItem.
			_SelectedIconTransfromTransition.EndValue = SelectedIndicator.transform.GetRectTransform().position;
		}

		private void OnSlotTransitionAnimationUpdate()
		{
			UpdateSelectedIconSlotPosition();
		}

		public void DestroyAnimatedDuplica()
		{
			if(_AnimatedDuplica != null)
			{
				GameObject.Destroy(_AnimatedDuplica.gameObject);
				_AnimatedDuplica = null;
			}
		}

		public void UpdateAnimatedIconPosition()
		{
			// Usable only on the original after Initialize, since _AnimatedDuplica is null on the
			// clone and before Initialize.
			_AnimatedDuplica.UpdateSelectedIconSlotPosition();
		}

		//==============================
		//NESTED TYPES
		[Serializable]
		private class AnimatorController : GUIAnimatorControllerBase
		{
			//PROPERTIES
			public GUIAnimatorTriggerProperty _MoveToSelectedIcon = new GUIAnimatorTriggerProperty("move_to_selected_icon");
			public GUIAnimatorTriggerProperty _MoveFromSelectedIcon = new GUIAnimatorTriggerProperty("move_from_selected_icon");
			
			//METHODS
			protected override void RegisterProperties()
			{
				base.AddProperty(_MoveToSelectedIcon);
				base.AddProperty(_MoveFromSelectedIcon);
			}
		}
		//==============================
    }
	//==============================
}
