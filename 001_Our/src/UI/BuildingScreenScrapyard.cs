/*
 * Scrapyard building screen with a single shared instance: it registers a capacity label by ID and
 * shows available versus total scouts. The label is refreshed on each rebuild and, while the
 * screen is visible, whenever the scrapyard reports changed scout counts.
 */
using UnityEngine;
using Our.UI;


namespace Our.UI
{
	public class BuildingScreenScrapyard : BuildingScreenBase
	{
		private const string TAG = "BuildingScreenScrapyard: ";

	////////////////////////////////////
	// Members
	////////////////////////////////////

		private const string _CapacityValueLabelComponentID    = "capacity_value_label";

		public ScrapyardBuildingDataHandler  ScrapyardBuildingDataHandler
		{
			get { return GameData.Get().ScrapyardDataHandler; }
		}

		public override BuildingDataHandlerBase BuildingDataBase
		{
			get { return this.ScrapyardBuildingDataHandler; }
		}

		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingScrapyard.Get(); }
		}

		private UnityEngine.UI.Text CapacityValueLabel
		{
			// Looks the label up on every access instead of caching it.
			get { return _ComponentsWithID.GetRegisteredComponent<UnityEngine.UI.Text>(_CapacityValueLabelComponentID); }
		}

		private static BuildingScreenScrapyard _Instance;

		public static BuildingScreenScrapyard Get()
		{
			return _Instance;
		}

		protected override void OnRegisterComponentsWithID()
		{
			base.OnRegisterComponentsWithID();
			
			_ComponentsWithID.RegisterComponent<UnityEngine.UI.Text>(_CapacityValueLabelComponentID);
		}
		
		protected override void RebuildGUI()
		{
			base.RebuildGUI();
			
			this.UpdateBuildingCapacityGUI();
		}

		protected void UpdateBuildingCapacityGUI()
		{

			int availableScoutsCount = this.ScrapyardBuildingDataHandler.AvailableScoutsCount;
			int allScoutsCount = this.ScrapyardBuildingDataHandler.AllScoutsCount;

			// With 2 available out of 5 scouts, the localized string is formatted with (2, 5).
			CapacityValueLabel.text = Localisation.Get().GetString("SCRAPYARD_BUILDING_CAPACITY_VALUE", availableScoutsCount, allScoutsCount);
		}

		protected override void OnBecameVisible()
		{
			base.OnBecameVisible();
			
			// Subscribed only while visible; OnBecameInvisible removes the same handler.
			this.ScrapyardBuildingDataHandler._OnScoutCountsChanged += OnScoutCountsChanged;
		}
	
		protected override void OnBecameInvisible()
		{
			base.OnBecameInvisible();
			
			this.ScrapyardBuildingDataHandler._OnScoutCountsChanged -= OnScoutCountsChanged;
		}

		protected override void Awake()
		{
			// The first instance becomes the one Get returns. Any later instance logs an error and
			// returns before base.Awake, so its base initialization is skipped.
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError("BuildingScreenScrapyard: Instance already exists on GameObject: " + this.gameObject.name);
				return;
			}
			
			base.Awake();
		}

		protected void  Start()
		{
			base.Start();
		}

		private void OnScoutCountsChanged(int availableScoutsCount, int allScoutsCount)
		{
			// The event's counts are ignored; UpdateBuildingCapacityGUI reads both counts again
			// from the handler.
			this.UpdateBuildingCapacityGUI();
		}
	}
}
