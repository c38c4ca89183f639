/*
 * Shows a building's properties as a list of row widgets under a status parent. Rows come from a
 * pool that only grows and is reused between rebuilds. RebuildGUI hides every pooled row, then
 * fetches and fills one free row for each property the building data handler returns for the level
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Our.Utils;

namespace Our.UI
{
	public class MilitaryBaseBuildingInfoNonUnit : MilitaryBaseBuildingInfoBase
	{
		private const string TAG = "MilitaryBaseBuildingInfoNonUnit: ";
		private const bool CheckForErrors = true;
		
		
		private Transform _StatusParent = null;
		
		[SerializeField]
		private MilitaryBaseBuildingPropertyGUI _PropertyPrefab;
		

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		protected string _StatusParentComponentID = "status_parent";


		/// <summary>
		/// Rows are never destroyed; unused ones are only deactivated. An inactive row counts as
		/// free for GetFreePropertyIndicator.
		/// </summary>
		private List<MilitaryBaseBuildingPropertyGUI> _PropertyIndicators = new List<MilitaryBaseBuildingPropertyGUI>();

		void UpdateComponentsWithID()
		{
			_StatusParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_StatusParentComponentID);
		}
		
		public override void RebuildGUI()
		{
			base.RebuildGUI();
			
			if(BuildingDataHandler != null)
			{
				// Hiding all rows first means that if 5 rows were shown before and only 3
				// properties come now, the last 2 stay hidden.
				_PropertyIndicators.ForEach(i => i.gameObject.SetActive(false));

				// A building that is not built yet shows its level-1 properties. A built level-3
				// building shows level 3.
				int level = !BuildingDataHandler.IsBuildingBuilt ? 1 : BuildingDataHandler.BuildingLevel;
				foreach(var property in BuildingDataHandler.GetGUIProperties(level))
				{
					MilitaryBaseBuildingPropertyGUI propertyIndicator = GetFreePropertyIndicator();
					propertyIndicator.SetData(property);
				}
			}
		}

		protected void Awake()
		{
			UpdateComponentsWithID();
			base.Awake();
		}
	
		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			
			if(BuildingDataHandler != null)
			{

			}
		}
		
		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();
			
			if(BuildingDataHandler != null)
			{
				
			}
		}

		MilitaryBaseBuildingPropertyGUI GetFreePropertyIndicator()
		{
			// The first inactive row in list order is reused. A new prefab instance is created
			// only when all rows are active.
			MilitaryBaseBuildingPropertyGUI indicator = _PropertyIndicators.Find(i => i.gameObject.activeSelf == false);
			if(indicator == null)
			{
				GameObject indicatorGameObject = OurPrefabUtils.Instatiate(_PropertyPrefab.gameObject) as GameObject;
				indicator = indicatorGameObject.GetComponent<MilitaryBaseBuildingPropertyGUI>();
				// With worldPositionStays set to false, the new row keeps the prefab's local
				// layout under the status parent.
				indicator.transform.SetParent(_StatusParent, false);
				
				_PropertyIndicators.Add(indicator);
			}
			
			indicator.gameObject.SetActive(true);
			// Moving each row to the last sibling puts the rows in the same order as the
			// properties were enumerated, even for reused rows.
			indicator.transform.SetAsLastSibling();
			return indicator;
		}
	}
}
