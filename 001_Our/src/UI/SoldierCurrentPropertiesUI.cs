/*
 * Shows a soldier's current health, damage, armor, movement speed, range and command-point cost,
 * and draws health and damage as bars relative to their max-level values. Awake resolves every
 * label, bar and button by its configured component ID, and Start wires each button to open an
 * info popup anchored at that button. While the screen is visible it listens for skill activations
 * and for three building-level events (the soldier's own building, the hospital and the arsenal),
 * and each of these triggers a full RebuildGUI. Becoming invisible removes the same four handlers,
 * so the visible and invisible calls must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Our.UI
{
	/// <summary>
	/// Displays all soldiet's properties including: health, damage, movement speed, armor, command points cost.
	/// </summary>
	public class SoldierCurrentPropertiesUI : ScreenComponentBase
	{
		private const string TAG = "SoldierCurrentPropertiesUI: ";
		private const bool CheckForErrors = true;
		
		
		#region Components
		private Text _HealthValueLabel;
		private Image _HealthProgressBar;
		private Button _HealthButton;

		private Text _DamageValueLabel;
		private Image _DamageProgressBar;
		private Button _DamageButton;

		private Text _ArmorValueLabel;
		private Button _ArmorButton;

		private Text _MovementSpeedValueLabel;
		private Button _MovementSpeedButton;

		private Text _RangeValueLabel;
		private Button _RangeButton;

		private Text _CommandPointsValueLabel;
		private Button _CommandPointsButton;

		#endregion // Components
		
		
		#region Editor Fields
		/// <summary>
		/// Source of every value shown; OnScreenBecameVisible and RebuildGUI dereference it without
		/// a null check, so it must be assigned before the screen becomes visible.
		/// </summary>
		[SerializeField]
		[DefaultSoldierDataHandlerFromScreen]
		private SoldierDataHandlerBase _SoldierData = null;

		/// <summary>
		/// Each ID is looked up in NewComponentsWithID during Awake and must name a registered
		/// component of the type given in its attribute; the type argument used in
		/// UpdateComponentsWithID has to match that attribute.
		/// </summary>
		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _HealthValueLabelComponentID = "health_value_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Image))]      
		private string _HealthValueProgressBarComponentID = "health_value_progress_bar";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]
		private string _HealthButtonComponentID = "health_button";


		[SerializeField]
		[RequiredComponentID(typeof(Text))]
		private string _DamageValueLabelComponentID = "damage_value_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Image))]     
		private string _DamageValueProgressBarComponentID = "damage_value_progress_bar";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]        
		private string _DamageButtonComponentID = "damage_button";


		[SerializeField]
		[RequiredComponentID(typeof(Text))]  
		private string _ArmorValueLabelComponentID = "armor_value_label";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]      
		private string _ArmorButtonComponentID = "armor_button";


		[SerializeField]
		[RequiredComponentID(typeof(Text))]      
		private string _MovementSpeedValueLabelComponentID = "movement_speed_value_label";
		
		[SerializeField]
		[RequiredComponentID(typeof(Button))]        
		private string _MovementSpeedButtonComponentID = "movement_speed_button";


		[SerializeField]
		[RequiredComponentID(typeof(Text))]     
		private string _RangeValueLabelComponentID = "range_value_label";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]        
		private string _RangeButtonComponentID = "range_button";


		[SerializeField]
		[RequiredComponentID(typeof(Text))]     
		private string _CommandPointsValueLabelComponentID = "command_points_value_label";

		[SerializeField]
		[RequiredComponentID(typeof(Button))]        
		private string _CommandPointsButtonComponentID = "command_points_button";

		#endregion // Editor Fields
		
		#region MonoBehaviour Methods
		
		/// <summary>
		/// Fills the component fields first, so they are already set when base.Awake runs.
		/// </summary>
		protected void Awake()
		{
			UpdateComponentsWithID();

			base.Awake();
		}
		
		protected void Start()
		{
			base.Start();

			// The lambdas capture this one config object and read its property field when the
			// button is clicked, not when the listener is added.
			var popupConfig = SoldierInfoPopupConfiguration.Get();

			// Each button passes itself so the popup can be positioned at that button's
			// RectTransform.
			_HealthButton.onClick.AddListener(()=> 
			                                  {
				OnProperyButtonClicked(popupConfig._Health, _HealthButton);
			});

			_DamageButton.onClick.AddListener(()=> 
			                                  {
				OnProperyButtonClicked(popupConfig._Damage, _DamageButton);
			});

			_ArmorButton.onClick.AddListener(()=> 
			                                  {
				OnProperyButtonClicked(popupConfig._Armor, _ArmorButton);
			});

			_MovementSpeedButton.onClick.AddListener(()=> 
			                                  {
				OnProperyButtonClicked(popupConfig._MovementSpeed, _MovementSpeedButton);
			});

			_RangeButton.onClick.AddListener(()=> 
			                                 {
				OnProperyButtonClicked(popupConfig._Range, _RangeButton);
			});

			_CommandPointsButton.onClick.AddListener(()=> 
			                                 {
				OnProperyButtonClicked(popupConfig._CommandPoints, _CommandPointsButton);
			});
		}

		#endregion // MonoBehaviour Methods
		
		#region Abstract Methods Implementations
		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			
			// Every += here is matched by a -= in OnScreenBecameInvisible; a second visible call
			// without an invisible one in between would subscribe twice and rebuild twice per
			// event.
			_SoldierData.SkillTree._OnSkillActivated += OnSoldierSkillActivated;

			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged += OnBuildingLevelChanged;

			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged += OnHospitalBuildingLevelChanged;

			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged += OnArsenalBuildingLevelChanged;
				
			// Rebuilds at once, because values may have changed while the screen was hidden and no
			// events were being received then.
			RebuildGUI();
		}
		
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			_SoldierData.SkillTree._OnSkillActivated -= OnSoldierSkillActivated;

			_SoldierData.BuildingDataHandler._OnBuildingLevelChanged -= OnBuildingLevelChanged;

			GameData.Get().HospitalDataHandler._OnBuildingLevelChanged -= OnHospitalBuildingLevelChanged;

			GameData.Get().ArsenalBuildingDataHandler._OnBuildingLevelChanged -= OnArsenalBuildingLevelChanged;
		}
		#endregion // Abstract Methods Implementations
		
		
		#region Private Methods
		private void UpdateComponentsWithID()
		{
			_HealthValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_HealthValueLabelComponentID);
			_HealthProgressBar = NewComponentsWithID.GetRegisteredComponent<Image>(_HealthValueProgressBarComponentID);
			_HealthButton = NewComponentsWithID.GetRegisteredComponent<Button>(_HealthButtonComponentID);

			_DamageValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_DamageValueLabelComponentID);
			_DamageProgressBar = NewComponentsWithID.GetRegisteredComponent<Image>(_DamageValueProgressBarComponentID);
			_DamageButton = NewComponentsWithID.GetRegisteredComponent<Button>(_DamageButtonComponentID);

			_ArmorValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ArmorValueLabelComponentID);
			_ArmorButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ArmorButtonComponentID);

			_MovementSpeedValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_MovementSpeedValueLabelComponentID);
			_MovementSpeedButton = NewComponentsWithID.GetRegisteredComponent<Button>(_MovementSpeedButtonComponentID);

			_RangeValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_RangeValueLabelComponentID);
			_RangeButton = NewComponentsWithID.GetRegisteredComponent<Button>(_RangeButtonComponentID);

			_CommandPointsValueLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CommandPointsValueLabelComponentID);
			_CommandPointsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CommandPointsButtonComponentID);
		}

		private void RebuildGUI()
		{
			SoldierDataHandlerBase.SoldierProperties soldierProperties = _SoldierData.CurrentSoldierProperties;
			// The max-level properties are computed once per rebuild and only their health and
			// damage are used, as the denominators of the two bars.
			SoldierDataHandlerBase.SoldierProperties maxLevelSoldierProperties = _SoldierData.CalculateMaxLevelSoldierProperties();

			int currentHealth = _SoldierData.CurrentSoldierProperties._Health;
			int maxLevelHealth = maxLevelSoldierProperties._Health;

			int currentDamage = _SoldierData.CurrentSoldierProperties._Damage;
			int maxLevelDamage = maxLevelSoldierProperties._Damage;

			_HealthValueLabel.text = currentHealth.ToString();
			// The float casts avoid integer division, which would give 0 for any value below the
			// max. Example: 150 health with a max-level 300 gives 0.5; a current value above the
			// max is clamped to 1.
			_HealthProgressBar.fillAmount = Mathf.Clamp01((float)currentHealth / (float)maxLevelHealth);

			_DamageValueLabel.text = currentDamage.ToString();
			_DamageProgressBar.fillAmount = Mathf.Clamp01((float)currentDamage / (float)maxLevelDamage);

			_ArmorValueLabel.text = soldierProperties._Armor.ToString();

			// One decimal place at most: 4.0 shows "4" and 2.5 shows "2.5".
			_MovementSpeedValueLabel.text = "{0:0.#}".Format_(soldierProperties._MovementSpeed);

			// The range shown is the MaxRange of the soldier's damage-over-distance data.
			_RangeValueLabel.text = soldierProperties._DamageOverDistance.MaxRange.ToString();

			_CommandPointsValueLabel.text = soldierProperties._CommandPointsCost.ToString();
		}

		#endregion // Private Methods
		
		#region Event Handling
		private void OnProperyButtonClicked(InfoPopupGuiDataSoldierProperty.SoldierPropertyData propertyData, Button insigatorButton)
		{
            InfoPopupManager.Get().OpenInfoPopupScreen(propertyData, insigatorButton.transform.GetRectTransform());
		}

		/// <summary>
		/// All four event handlers ignore their arguments and rebuild all six values, whichever
		/// building or skill changed.
		/// </summary>
		private void OnBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}

		private void OnHospitalBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}

		private void OnArsenalBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			RebuildGUI();
		}

		private void OnSoldierSkillActivated(SkillDataHandlerBase activatedSkillData)
		{
			RebuildGUI();
		}

		#endregion // Event Handling
	}
}
