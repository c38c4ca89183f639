/*
 * Shows the upgrade properties of a building's target level as rows under a parent. The rows are
 * pooled and are never destroyed. Each RebuildGUI hides every row, then takes one free row per
 * property in order, creating a new row only when none is inactive. A null or non-building data
 * value leaves all rows hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The rows of the upgrade screen telling what the building's next level brings (one
	/// MilitaryBaseBuildingUpgradePropertyGUI per upgrade property); its data is the building's
	/// data handler.
	/// </summary>
	public class UpgradedBuildingPropertiesGUI : GuiDataComponentBase
	{
		#region Constants -> Private

		private const string TAG = "UpgradedBuildingPropertiesGUI: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private MilitaryBaseBuildingUpgradePropertyGUI _PropertyPrefab;

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		protected string _PropertiesParentComponentID = "upgrade_properties_parent";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private Transform _PropertiesParent;

		private List<MilitaryBaseBuildingUpgradePropertyGUI> _PropertyIndicators = new List<MilitaryBaseBuildingUpgradePropertyGUI>();

		#endregion // Fields -> Private

		#region Properties -> Public

		public BuildingDataHandlerBase BuildingDataHandler
		{
			// Null when there is no data.
			get { return Data as BuildingDataHandlerBase; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public override bool CheckDataValidity(object data)
		{
			// Null is accepted so the rows can be cleared.
			return data == null || data is BuildingDataHandlerBase;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		/// <summary>
		/// Shows the properties of the next level (of the highest one once maxed).
		/// </summary>
		protected override void RebuildGUI()
		{
			// Hiding every row first lets GetFreePropertyIndicator treat inactive rows as free.
			_PropertyIndicators.ForEach(i => i.gameObject.SetActive(false));

			if (BuildingDataHandler != null) {
				// For example, a level 3 building shows level 4. A maxed level 5 building shows
				// level 5 again.
				int level = BuildingDataHandler.IsBuildingLevelMaximized ? BuildingDataHandler.BuildingLevel : BuildingDataHandler.BuildingLevel + 1;

				foreach (BuildingUpgradeGUIProperty property in BuildingDataHandler.GetUpgradeGUIProperties(level)) {
					GetFreePropertyIndicator().Initialize(property);
				}
			}
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			// The parent is looked up before base.Awake, so it is already set if the base setup
			// rebuilds the rows.
			_PropertiesParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_PropertiesParentComponentID);
			base.Awake();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private MilitaryBaseBuildingUpgradePropertyGUI GetFreePropertyIndicator()
		{
			// The first hidden row is reused. The pool grows only to the largest number of
			// properties shown at once.
			MilitaryBaseBuildingUpgradePropertyGUI indicator = _PropertyIndicators.Find(i => !i.gameObject.activeSelf);

			if (indicator == null) {
				GameObject indicatorGameObject = OurPrefabUtils.Instatiate(_PropertyPrefab.gameObject) as GameObject;
				indicator = indicatorGameObject.GetComponent<MilitaryBaseBuildingUpgradePropertyGUI>();
				indicator.transform.SetParent(_PropertiesParent, false);

				_PropertyIndicators.Add(indicator);
			}

			indicator.gameObject.SetActive(true);
			// A reused row may sit anywhere among its siblings. Moving it last keeps the on-screen
			// order equal to the property order.
			indicator.transform.SetAsLastSibling();
			return indicator;
		}

		#endregion // Methods -> Private
	}
}
