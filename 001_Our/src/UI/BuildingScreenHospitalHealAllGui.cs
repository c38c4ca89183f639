/*
 * Drives the hospital's heal-all and speed-up-healing controls on top of the shared unit creation
 * boost GUI, which is pointed at the hospital's healing boost. Awake resolves components by ID and
 * wires each present button to a data handler call. While visible it listens to heal start, heal
 * finish and every soldier handler's injured count, rebuilding the GUI on each, and it shows the
 * mode-specific objects the hospital allows. Cost labels are refreshed on every rebuild and every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our.UI
{
	public class BuildingScreenHospitalHealAllGui : UnitCreationBoostGUI
	{
		const string TAG = "BuildingScreenHospitalHealAllGui: ";

		/// <summary>
		/// Only the instant heal cost label and button IDs are always resolved. The other IDs may
		/// be left empty in the inspector to drop that control.
		/// </summary>
		[SerializeField] [RequiredComponentID(typeof(Text))] protected string _InstantHealAllHCCostLabelComponentID = "instant_heal_all_hc_label";
		[SerializeField] [RequiredComponentID(typeof(Button))] protected string _InstantHealAllHCButtonComponentID = "instant_heal_all_hc_button";
		[SerializeField] [RequiredComponentID(typeof(Button))] protected string _InstantHealAllByWatchingAdsButtonComponentID = "instant_heal_all_by_watching_ads_button";

		[SerializeField] [RequiredComponentID(typeof(Text))] protected string _SpeedUpHealingHCCostLabelComponentID = "speed_up_healing_hc_label";
		[SerializeField] [RequiredComponentID(typeof(Button))] protected string _SpeedUpHealingHCButtonComponentID = "speed_up_healing_hc_button";
		[SerializeField] [RequiredComponentID(typeof(Button))] protected string _SpeedUpHealingByWatchingAdButtonComponentID = "speed_up_healing_by_watching_ads_button";

		[SerializeField] [RequiredComponentID(typeof(Transform))] protected string _EnableOnInstantHealModeComponentID = "enable_on_instant_heal_mode";
		[SerializeField] [RequiredComponentID(typeof(Transform))] protected string _EnableOnSpeedUpHealingModeComponentID = "enable_on_speed_up_healing_mode";

		Text _InstantHealAllHCCostLabel;
		Button _InstantHealAllHCButton;
		Button _InstantHealAllByWatchingAdsButton;

		Text _SpeedUpHealingHCCostLabel;
		Button _SpeedUpHealingHCButton;
		Button _SpeedUpHealingByWatchingAdButton;


		/// <summary>
		/// These start as empty lists, so ForEach in OnScreenBecameVisible does nothing when their
		/// IDs are empty.
		/// </summary>
		List<Transform> _EnableOnInstantHealMode = new List<Transform>();
		List<Transform> _EnableOnSpeedUpHealingMode = new List<Transform>();

		/// <summary>
		/// Optional fields stay null when their ID is empty, which is why Awake and
		/// UpdateInstantHealButtonLabels check them before use.
		/// </summary>
		void UpdateComponentsWithID()
		{
			_InstantHealAllHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_InstantHealAllHCCostLabelComponentID);
			_InstantHealAllHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantHealAllHCButtonComponentID);

			if(!_InstantHealAllByWatchingAdsButtonComponentID.IsEmptyOrNull())
			{
				_InstantHealAllByWatchingAdsButton = NewComponentsWithID.GetRegisteredComponent<Button>(_InstantHealAllByWatchingAdsButtonComponentID);
			}

			if(!_SpeedUpHealingHCCostLabelComponentID.IsEmptyOrNull())
			{
				_SpeedUpHealingHCCostLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_SpeedUpHealingHCCostLabelComponentID);
			}
			if(!_SpeedUpHealingHCButtonComponentID.IsEmptyOrNull())
			{
				_SpeedUpHealingHCButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpHealingHCButtonComponentID);
			}

			if(!_SpeedUpHealingByWatchingAdButtonComponentID.IsEmptyOrNull())
			{
				_SpeedUpHealingByWatchingAdButton = NewComponentsWithID.GetRegisteredComponent<Button>(_SpeedUpHealingByWatchingAdButtonComponentID);
			}

			if(!_EnableOnInstantHealModeComponentID.IsEmptyOrNull())
			{
				_EnableOnInstantHealMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnInstantHealModeComponentID);
			}
			if(!_EnableOnSpeedUpHealingModeComponentID.IsEmptyOrNull())
			{
				_EnableOnSpeedUpHealingMode = NewComponentsWithID.GetRegisteredComponents<Transform>(_EnableOnSpeedUpHealingModeComponentID);
			}
		}

		protected override UnitCreationBoostDataHandler BoostDataHandler
		{
			get
			{
				return HospitalBuildingDataHandler.HealingBoost;
			}
		}

		HospitalBuildingDataHandler HospitalBuildingDataHandler
		{
			get { return GameData.Get().HospitalDataHandler; }
		}

		/// <summary>
		/// Handlers are added to each soldier data handler by index, and OnScreenBecameInvisible
		/// walks the same range to remove them. The mode objects are switched only here, so a
		/// change in what the hospital allows shows up the next time the screen becomes visible.
		/// </summary>
		protected override void OnScreenBecameVisible()
		{
			HospitalBuildingDataHandler._OnSoldierStartHealing += OnSoldierStartHealing;
			HospitalBuildingDataHandler._OnSoldierFinishedHealing += OnSoldierFinishedHealing;

			// Hook on injured soldiers count changed.
			GameData gameData = GameData.Get();
			for(int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
				gameData.GetSoldierDataHandler(i)._OnInjuredSoldiersCountChanged += OnInjuredSoldiersCountChanged;
			}

			_EnableOnInstantHealMode.ForEach(t => t.gameObject.SetActive(HospitalBuildingDataHandler.CanInstantHealMode()));
			_EnableOnSpeedUpHealingMode.ForEach(t => t.gameObject.SetActive(HospitalBuildingDataHandler.CanReduceHealingTimeMode()));

			base.OnScreenBecameVisible();
		}

		/// <summary>
		/// Mirrors OnScreenBecameVisible so that repeated show and hide cycles don't leave
		/// duplicate handlers.
		/// </summary>
		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			HospitalBuildingDataHandler._OnSoldierStartHealing -= OnSoldierStartHealing;
			HospitalBuildingDataHandler._OnSoldierFinishedHealing -= OnSoldierFinishedHealing;

			// Unhook on injured soldiers count changed.
			GameData gameData = GameData.Get();
			for(int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i)
			{
				gameData.GetSoldierDataHandler(i)._OnInjuredSoldiersCountChanged -= OnInjuredSoldiersCountChanged;
			}
		}

		protected void Awake()
		{
			base.Awake();

			UpdateComponentsWithID();

			// The instant heal button is required. The other buttons get a listener only if they
			// were resolved.
			_InstantHealAllHCButton.onClick.AddListener(OnInstantHealAllButtonClicked);
			if(_InstantHealAllByWatchingAdsButton != null)
			{
				_InstantHealAllByWatchingAdsButton.onClick.AddListener(OnInstantHealByWatchingAdsButtonClicked);
			}

			if(_SpeedUpHealingHCButton != null)
			{
				_SpeedUpHealingHCButton.onClick.AddListener(OnSpeedUpHealingButtonClicked);
			}
			if(_SpeedUpHealingByWatchingAdButton != null)
			{
				_SpeedUpHealingByWatchingAdButton.onClick.AddListener(OnSpeedUpHealingByWatchingAdButtonClicked);
			}
		}

		/// <summary>
		/// Labels are rewritten every frame as well as on rebuild, so the displayed costs follow
		/// the data handler's values frame by frame, not only on events.
		/// </summary>
		protected void Update()
		{
			base.Update();

			UpdateInstantHealButtonLabels();
		}

		protected override void RebuildGUI()
		{
			base.RebuildGUI();

			UpdateInstantHealButtonLabels();
		}

		/// <summary>
		/// Reads both costs from the hospital data handler. The speed-up label is skipped when it
		/// wasn't resolved.
		/// </summary>
		void UpdateInstantHealButtonLabels()
		{
			_InstantHealAllHCCostLabel.text = HospitalBuildingDataHandler.CalculateInstantHealAllCostHC().ToString();

			if(_SpeedUpHealingHCCostLabel != null)
			{
				_SpeedUpHealingHCCostLabel.text = HospitalBuildingDataHandler.GetReduceHealingTimeHCCost().ToString();
			}
		}

		/// <summary>
		/// Each of these event handlers ignores its arguments and rebuilds the whole GUI.
		/// </summary>
		void OnSoldierStartHealing(int bedIndex, string soldierGameDataTypeID)
		{
			RebuildGUI();
		}

		void OnSoldierFinishedHealing(int bedIndex, string soldierGameDataTypeID)
		{
			RebuildGUI();
		}

		void OnInjuredSoldiersCountChanged(int newInjuredSoldiersCount)
		{
			RebuildGUI();
		}

		/// <summary>
		/// Click handlers forward straight to the hospital data handler, with no check in this
		/// class.
		/// </summary>
		void OnInstantHealAllButtonClicked()
		{
			HospitalBuildingDataHandler.InstantHealAllForHC();
		}

		void OnInstantHealByWatchingAdsButtonClicked()
		{
			HospitalBuildingDataHandler.InstantHealAllByWatchingAds();
		}

		void OnSpeedUpHealingButtonClicked()
		{
			HospitalBuildingDataHandler.ReduceHealingTimeForHC();
		}

		void OnSpeedUpHealingByWatchingAdButtonClicked()
		{
			HospitalBuildingDataHandler.ReduceHealingTimeByWatchingAds();
		}
	}
}
