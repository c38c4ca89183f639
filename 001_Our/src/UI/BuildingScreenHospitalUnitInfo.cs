/*
 * Builds and maintains the hospital's list of per-soldier indicators. UpdateIndicatorInstances
 * sorts all soldier handlers by the commander level their building's first level requires, and in
 * play mode also by unlocked status. It reuses existing indicator instances by position and
 * instantiates the prefab only where the list is too short. Each instance is then parented,
 * ordered and initialized with its soldier. The list is rebuilt in Start, when the screen becomes
 * visible, when a soldier building leaves a level below 1, and from the editor context menu. Two
 * finder methods search the built list.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.UI;
using System;
using System.Collections.Generic;


namespace Our.UI
{
	/// <summary>
	/// The required component is fetched in Awake and passed to every indicator's Initialize.
	/// </summary>
	[RequireComponent(typeof(UnitCreationStartByDragIndicatorParent))]
	public class BuildingScreenHospitalUnitInfo : ScreenComponentBase
	{
		private const string TAG = "BuildingScreenHospitalUnitInfo: ";
	
	////////////////////////////////////
	// Members
	////////////////////////////////////
		
		[SerializeField]
		[RequiredComponentID(typeof(Transform), true)]
		private string _UnitInfoIndicatorParentComponentID = "unit_info_indicator_parent";
		
		[SerializeField]
		private BuildingScreenHospitalUnitInfoIndicator _UnitInfoIndicatorPrefab = null;
		
		private Transform _UnitInfoIndicatorParent;
		
		/// <summary>
		/// Serialized but hidden, so instances created through the context menu in edit mode are
		/// saved and reused at runtime.
		/// </summary>
		[SerializeField]
		[HideInInspector]
		private List<BuildingScreenHospitalUnitInfoIndicator> _UnitInfoIndicators = new List<BuildingScreenHospitalUnitInfoIndicator>();
		
		

		////////////////////////////////////
		// Methods
		////////////////////////////////////

		protected void UpdateComponentsWithID()
		{
			_UnitInfoIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitInfoIndicatorParentComponentID);
		}

		/// <summary>
		/// Assigned in Awake, or by UpdateIndicatorInstances when running in the editor outside
		/// play mode.
		/// </summary>
		public UnitCreationStartByDragIndicatorParent  UnitCreationStartByDragIndicatorParent	{ get; private set; }
		
		[ContextMenu("Update Indicator Instances")]
		public void  UpdateIndicatorInstances()
		{
			// Awake has not run in edit mode, so references are resolved here before they are
			// used.
			if (!Application.isPlaying)
			{
				this.UpdateComponentsWithID();
				this.UnitCreationStartByDragIndicatorParent = this.GetComponent<UnitCreationStartByDragIndicatorParent>();
			}
			
			// Removes destroyed entries, which compare equal to null in Unity, so that list
			// positions line up with the sorted soldiers.
			_UnitInfoIndicators.RemoveAll(indicator => indicator == null);
		
			List<SoldierDataHandlerBase> soldierDataHandlerList = SoldierDataHandlerHelper.CreateSoldierDataHandlerList();
			// Ascending by required commander level. With levels 5 and 3 the comparer returns 2,
			// so the level-3 soldier goes first. List.Sort is not stable, so equal levels may come
			// in any order.
			soldierDataHandlerList.Sort(CompareSoldierDataHandlers);
			
			if (Application.isPlaying)
			{
				// Applied only at runtime, after the level sort.
				SoldierDataHandlerHelper.SortByUnlockedStatus(soldierDataHandlerList);
			}
			
			for (int i = 0; i < soldierDataHandlerList.Count; i++)
			{
				SoldierDataHandlerBase soldierDataHandler = soldierDataHandlerList[i];
				
				GameObject indicatorGO;
				BuildingScreenHospitalUnitInfoIndicator indicator;
				
				// Because earlier iterations fill every index below i, Count equals i here, and
				// the Insert appends the new instance.
				if (_UnitInfoIndicators.Count <= i)
				{
					indicatorGO = OurPrefabUtils.Instatiate(_UnitInfoIndicatorPrefab.gameObject) as GameObject;
					indicator = indicatorGO.GetOrAddComponent<BuildingScreenHospitalUnitInfoIndicator>();
					_UnitInfoIndicators.Insert(i, indicator);
				}
				
				BuildingScreenHospitalUnitInfoIndicator indicatorInstance = _UnitInfoIndicators[i];
				// Passing false keeps the prefab's local layout. The sibling index puts the
				// instance in sorted position under the parent.
				indicatorInstance.transform.SetParent(_UnitInfoIndicatorParent, false);
				indicatorInstance.transform.SetSiblingIndex(i);
				indicatorInstance.Initialize(soldierDataHandler, this.UnitCreationStartByDragIndicatorParent);
			}
		}

		private static int CompareSoldierDataHandlers(SoldierDataHandlerBase lhs, SoldierDataHandlerBase rhs)
		{
			return 		lhs.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel 
					-	rhs.BuildingDataHandler.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel;
		}

		public BuildingScreenHospitalUnitInfoIndicator FindUnitIndicator(SoldierDataHandlerBase soldierData)
		{
			// Matches by handler reference and returns null when no indicator shows that soldier.
			return _UnitInfoIndicators.Find(i => i.SoldierData == soldierData);
		}

		public BuildingScreenHospitalUnitInfoIndicator FindFirstInjuredNotHealedSoldierIndicator()
		{
			BuildingScreenHospitalUnitInfoIndicator injuredSoldierIndicator = null;
			
			// The loop stops at the first indicator, in display order, with at least one
			// injured-not-healed soldier, and returns null if there is none.
			for (int i = 0 ; injuredSoldierIndicator == null && i < _UnitInfoIndicators.Count ; i++)
			{
				if (_UnitInfoIndicators[i].SoldierData.CalcInjuredNotHealedSoldiersCount() > 0)
				{
					injuredSoldierIndicator = _UnitInfoIndicators[i];
				}
			}
			
			return injuredSoldierIndicator;
		}

		protected void  Awake()
		{
			// References are resolved here so Start can build the indicators.
			base.Awake();

			this.UpdateComponentsWithID();
			
			this.UnitCreationStartByDragIndicatorParent = this.GetComponent<UnitCreationStartByDragIndicatorParent>();
		}

		protected void  Start()
		{
			base.Start();

			this.UpdateIndicatorInstances();
		}

		protected override void OnScreenBecameVisible()
		{
			base.OnScreenBecameVisible();
			
			GameData gameData = GameData.Get();
			for (int i = 0 ; i < gameData.GetSoldierDataHandlersCount() ; i++)
			{
				// Subscribes to the building of every soldier handler in GameData, then rebuilds
				// so the list matches the current state.
				gameData.GetSoldierDataHandler(i).BuildingDataHandler._OnBuildingLevelChanged += OnSoldierBuildingLevelChanged;
			}
			
			this.RebuildGUI();
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();

			GameData gameData = GameData.Get();
			for (int i = 0 ; i < gameData.GetSoldierDataHandlersCount() ; i++)
			{
				// Detaches the same handlers that were subscribed when the screen became visible.
				gameData.GetSoldierDataHandler(i).BuildingDataHandler._OnBuildingLevelChanged -= OnSoldierBuildingLevelChanged;
			}
		}
		
		protected void RebuildGUI()
		{
			this.UpdateIndicatorInstances();
		}

		
		private void OnSoldierBuildingLevelChanged(string buildingName, int newBuildingLevel, int oldBuildingLevel)
		{
			// Only a change away from a level below 1 rebuilds: 0→1 rebuilds the list, 1→2 does
			// not.
			if (oldBuildingLevel < 1)
			{
				this.RebuildGUI();
			}
		}
	}
}
