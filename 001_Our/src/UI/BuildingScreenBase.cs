using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Our.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines base class for building screens.
	/// Implements common logic, but it is not required to use it to implement new building screens.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public abstract class BuildingScreenBase : BaseUnityUIScreen
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenBase: ";

		//-------------------------------------------------------------
		// Types.
		//-------------------------------------------------------------

		/// <summary>
		/// Defines possible states of building info data elite status.
		/// </summary>
		public enum BuildingInfoDataEliteStatus
		{
			None,
			Standard,
			Elite			
		}

		//-------------------------------------------------------------
		// Fields - Serialized.
		//-------------------------------------------------------------

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
		protected string _BuildingNameTextComponentID = string.Empty;
		
		/// <summary>
		/// An empty ID skips the lookup, so the matching element and its handler are simply absent
		/// on this screen.
		/// </summary>
		[RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
		[SerializeField]
		protected string _BuildingInfoButtonComponentID = "building_info_button";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
		protected string _CloseScreenButtonComponentID = "close_screen_button";

		[SerializeField]
		[RequiredComponentIDAttribute(typeof(UnityEngine.UI.Text), true)]
		protected string _BuildingLevelLabelComponentID = "building_level_label";

		[RequiredComponentIDAttribute(typeof(BuildingImageGui), true)]
		[SerializeField]
		protected string _BuildingImageGuiComponentID = "building_image_gui";
		
		[RequiredComponentIDAttribute(typeof(UnityEngine.UI.Button), true)]
		[SerializeField]
		protected string _BuildingLevelUpButtonComponentID = "building_level_up_button";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------

		private static List<BuildingScreenBase> _BuildingScreens = new List<BuildingScreenBase>();

		/// <summary>
		/// Info and close buttons are lists because one ID may be registered on several buttons,
		/// and each gets the same handler.
		/// </summary>
		private List<Button> _BuildingInfoButtons;
		private List<Button> _CloseScreenButtons;
		private Text _BuildingNameText;
		private Text _BuildingLevelLabel;
		private BuildingImageGui _BuildingImageGui;
		private Button _LevelUpButton;

		/// <summary>
		/// Filled lazily by the NewComponentsWithID property, which adds the component if it is
		/// missing.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID;

		//-------------------------------------------------------------
		// Properties.
		//-------------------------------------------------------------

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

		/// <summary>
		/// Updates components gotten using ID.
		/// </summary>
		private void UpdateComponentsWithID()
		{
			// Each lookup is skipped for an empty or null ID, leaving that field null; RebuildGUI
			// and the listener setup null-check every field for this reason.
			if(!_BuildingNameTextComponentID.IsEmptyOrNull())
			{
				_BuildingNameText = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingNameTextComponentID);
			}
			
			if(!_BuildingInfoButtonComponentID.IsEmptyOrNull())
			{
				_BuildingInfoButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_BuildingInfoButtonComponentID);
			}

			if(!_CloseScreenButtonComponentID.IsEmptyOrNull())
			{
				_CloseScreenButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CloseScreenButtonComponentID);
			}

			if(!_BuildingLevelLabelComponentID.IsEmptyOrNull())
			{
				_BuildingLevelLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_BuildingLevelLabelComponentID);
			}

			if(!_BuildingImageGuiComponentID.IsEmptyOrNull())
			{
				_BuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_BuildingImageGuiComponentID);
			}

			if(!_BuildingLevelUpButtonComponentID.IsEmptyOrNull())
			{
				_LevelUpButton = NewComponentsWithID.GetRegisteredComponent<Button>(_BuildingLevelUpButtonComponentID);
			}
		}
		
		/// <summary>
		/// Gets type of building.
		/// </summary>
		/// <value>Building type.</value>
		public abstract MilitaryBaseBuilding MilitaryBaseBuilding { get; }
		
		/// <summary>
		/// Gets building data.
		/// </summary>
		/// <value>Building data.</value>
		public abstract BuildingDataHandlerBase BuildingDataBase { get; }

		/// <summary>
		/// Gets status indication soldier data elite status.
		/// </summary>
		/// <value>Elite status.</value>
		public virtual BuildingInfoDataEliteStatus BuildingInfoEliteStatus
		{
			// Screens without an elite concept keep None; derived screens override this to report
			// Standard or Elite.
			get { return BuildingInfoDataEliteStatus.None; }
		}

		/// <summary>
		/// Finds screen sith given data.
		/// </summary>
		/// <returns>Returns screen with given data.</returns>
		/// <param name="buildingData">Building data.</param>
		public static BuildingScreenBase FindBuildingScreenForData(BuildingDataHandlerBase buildingData)
		{
			// Returns the first registered screen whose data handler is the same reference, or
			// null when no live screen matches.
			return _BuildingScreens.Find(s => s.BuildingDataBase == buildingData);
		}

		/// <summary>
		/// Starts opening screen process.
		/// </summary>
		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			// Rebuilds before subscribing, so the screen shows current data even if no level
			// change is raised while it is open.
			RebuildGUI();

			// Subscribed on each opening and removed in OnClosed; the opening and closing calls
			// must stay paired, or a handler is added twice and RebuildGUI runs twice per change.
			BuildingDataBase._OnBuildingLevelChanged += OnBuildingLevelChanged;
		}

		/// <summary>
		/// Called when building screen is closed.
		/// </summary>
		protected override void OnClosed()
		{
			base.OnClosed();

			// Closing removes the level listener so a closed screen does not rebuild in the
			// background.
			BuildingDataBase._OnBuildingLevelChanged -= OnBuildingLevelChanged;
		}

		/// <summary>
		/// Rebuilds UI based on current player data.
		/// </summary>
		protected virtual void RebuildGUI()
		{
			if(_BuildingNameText != null)
			{
				_BuildingNameText.text = BuildingDataBase.BuildingName;
			}
			
			if(_BuildingLevelLabel != null)
			{
				// Shows the raw level number, with no prefix or formatting.
				_BuildingLevelLabel.text = BuildingDataBase.BuildingLevel.ToString();
			}

			if(_BuildingImageGui != null)
			{
				_BuildingImageGui.SetBuilding(MilitaryBaseBuilding, BuildingDataBase.BuildingLevel);	
			}
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// Registered before anything else so FindBuildingScreenForData can see the screen;
			// OnDestroy removes it again.
			_BuildingScreens.Add(this);

			// Component lookups run before base.Awake, so the fields are ready for whatever the
			// base class does during its Awake.
			UpdateComponentsWithID();

			base.Awake();

			if(!_BuildingInfoButtons.IsEmptyOrNull())
			{
				_BuildingInfoButtons.ForEach(b => b.onClick.AddListener(OnBuildingInfoButtonClicked));
			}
		}

		/// <summary>
		/// Raises the start event.
		/// </summary>
		protected virtual void Start()
		{
			// Level up and close listeners are added in Start rather than Awake; they do not exist
			// until the first frame after the object is active.
			if(_LevelUpButton != null)
			{
				_LevelUpButton.onClick.AddListener(OnLevelUpButtonClicked);
			}

			if(!_CloseScreenButtons.IsEmptyOrNull())
			{
				_CloseScreenButtons.ForEach(b => b.onClick.AddListener(OnCloseScreenButtonClicked));
			}
		}

		protected override void OnDestroy()
		{
			// Removal keeps the static list from holding destroyed screens across scene loads.
			_BuildingScreens.Remove(this);

			base.OnDestroy();
		}

		protected virtual void OnCloseScreenButtonClicked()
		{
			CloseScreen();
		}

		/// <summary>
		/// Called when level up button is clicked.
		/// </summary>
		private void OnLevelUpButtonClicked()
		{
			// The upgrade and info screens are reached through their static Get, so each must
			// already exist in the scene when clicked.
			MilitaryBaseUpgradeBuildingScreen.Get().OpenScreen(MilitaryBaseBuilding, BuildingDataBase);
		}

		/// <summary>
		/// Called when building info button is clicked.
		/// </summary>
		private void OnBuildingInfoButtonClicked()
		{
			MilitaryBaseBuildingInfoScreen.Get().OpenScreen(MilitaryBaseBuilding, BuildingDataBase);
		}
		
		/// <summary>
		/// Called when building level changes.
		/// </summary>
		/// <param name="buildingName">Building name.</param>
		/// <param name="newBuildingLevel">New building level.</param>
		/// <param name="oldBuildingLevel">Old building level.</param>
		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}
	}
}
