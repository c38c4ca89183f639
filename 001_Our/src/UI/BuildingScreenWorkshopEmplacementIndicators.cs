using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	[RequireComponent(typeof(SelectableUIManager))]
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	[RequireComponent(typeof(EmplacementPropertiesGuiData))]
	[RequireComponent(typeof(EmplacementGuiData))]
	public class BuildingScreenWorkshopEmplacementIndicators : ScreenComponentBase
	{
		#region -------------------Editor fields---------------------

		// The ID of the transform that will parent arsenal indicators.
		[FormerlySerializedAs("_ArsenalIndicatorParentComponentID")]
		[RequiredComponentID(typeof(Transform), isRequired = true)]
		[SerializeField]
		string _EmplacementIndicatorParentComponentID = "emplacement_indicator_parent";

		// The indicator prefab that will be instantiated as a child of indicator parent.
		[SerializeField]
		EmplacementIndicator _IndicatorPrefab;
		
		// The number of empty indicators. This does not count indicators for GAMA Emplacements in the sav. Empty indicators are instantiated 
		// after instantiation of Emplacement indicators based on the data file.
		[SerializeField]
		int _IndicatorCount = 15;
		
		// Instance reference to instantiated Emplacement indcators.
		[HideInInspector]
		[SerializeField]
		List<EmplacementIndicator> _Indicators = new List<EmplacementIndicator>();

		#endregion
		
		
		#region -------------------Extra fields---------------------

		const string TAG = "BuildingScreenWorkshopEmplacementIndicators: ";

		Transform _EmplacementIndicatorParent;
		
		// Instance reference to an Empty Indicator that will be disabled.
		[SerializeField]
		GameObject _EmptyIndicatorPrefab;
		
		// Instance reference to empty indicators.
		[HideInInspector]
		[SerializeField]
		List<GameObject> _EmptyIndicators = new List<GameObject>();
		
		// Instance reference to SelectableUIManager component.
		SelectableUIManager _SelectableUIManager;
		
		// Instance reference to a selected EmplacementGuiData component.
		EmplacementGuiData _SelectedEmplacementGuiData;
		// Instance reference to a EmplacementPropertiesGuiData component.
		
		EmplacementPropertiesGuiData _EmplacementPropertiesGuiData;

		#endregion
		
		#region -------------------Extra functions---------------------

		void UpdateComponentsWithID()
		{
			_EmplacementIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_EmplacementIndicatorParentComponentID);

		}
		
		#endregion
		
		
		#region -------------------Functions---------------------

		[ContextMenu("Instantiate Indicatoes")]
		public void InstantiateIndicators()
		{
			// Remove any potentially destroyed indicators.
			_Indicators.RemoveAll(i => i == null);

			// Set the number of active indcators.
			var emplacementsList = GameData.Get().WorkshopBuildingDataHandler.EmplacementList;
			// Indicators are reused by position, so indicator i always shows emplacement i; extras
			// are destroyed below.
			for(int index = 0; index < emplacementsList.Count; index++)
			{
				var emplacementDataHandler = emplacementsList[index];

				if(index >= _Indicators.Count)
				{
					var emplacementIndicatorObj = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
					var emplacementIndicator = emplacementIndicatorObj.GetComponent<EmplacementIndicator>();

					// Do NOT activate the component here!!
					_Indicators.Add(emplacementIndicator);
				}

				// Obtain indicator reference!!
				var indicator = _Indicators[index];

				// Set parent and sibling index.
				indicator.transform.SetParent(_EmplacementIndicatorParent, false);
				indicator.transform.SetSiblingIndex(index);

				indicator.Initialize(emplacementDataHandler);
				
				if(Application.isPlaying)
				{
					// Outside play mode Awake has not run, so the manager is not yet fetched.
					_SelectableUIManager.RegisterSelectableUI(indicator);
				}
			}
			
			// Destroy any dangling indicator.
			while(_Indicators.Count > emplacementsList.Count)
			{
				// Destroy is deferred and not allowed in edit mode, so DestroyImmediate is used
				// there.
				if(Application.isPlaying)
				{
					Destroy(_Indicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_Indicators.Last().gameObject);
				}
				_Indicators.RemoveLast();
			}

			// Reperform the cleanup and check references to empty indicators.
			_Indicators.TrimExcess();

			// Remove any potentially destroyed indicators.
			_EmptyIndicators.RemoveAll(i => i == null);

			// Set the number of empty indcators.
			int requiredEmptyIndicatorsCount = Mathf.Max(0, _IndicatorCount - _Indicators.Count);

			// Instantiate missing indicators.
			if(_EmptyIndicatorPrefab != null)
			{
				for(int i = _EmptyIndicators.Count; i < requiredEmptyIndicatorsCount; i++)
				{
					_EmptyIndicators.Add(OurPrefabUtils.Instatiate(_EmptyIndicatorPrefab) as GameObject);
				}
			}
			
			// Destroy any dangling indicator.
			while(_EmptyIndicators.Count > requiredEmptyIndicatorsCount)
			{
				if(Application.isPlaying)
				{
					Destroy(_EmptyIndicators.Last().gameObject);
				}
				else
				{
					DestroyImmediate(_EmptyIndicators.Last().gameObject);
				}
				_EmptyIndicators.RemoveLast();
			}

			// Move the indicators to the parent
			_EmptyIndicators.ForEach( 
			                         delegate(GameObject indicator) 
									{
										indicator.transform.SetParent(_EmplacementIndicatorParent, false);
										// Empty slots always come after the emplacement
										// indicators.
										indicator.transform.SetAsLastSibling();
									});
			_EmptyIndicators.TrimExcess();
		}
		
		
		protected void Awake()
		{
			UpdateComponentsWithID();

			// Call parent class override!!!
			base.Awake();

			// Must run before Start, where InstantiateIndicators registers with this manager.
			_SelectableUIManager = gameObject.GetOrAddComponent<SelectableUIManager>();
			_SelectedEmplacementGuiData = gameObject.GetComponent<EmplacementGuiData>();
			_EmplacementPropertiesGuiData = gameObject.GetComponent<EmplacementPropertiesGuiData>();

			_SelectableUIManager._OnSelectionChanged += OnSelectedEmplacementChanged;
		}
		
		protected void Start()
		{
			// Call parent class override!!!
			base.Start();

			InstantiateIndicators();

			// Clears the detail panels until a real selection arrives.
			OnSelectedEmplacementChanged(null);
		}

		protected override void OnScreenBecameVisible ()
		{
			// Call parent class override!!!
			base.OnScreenBecameVisible();

			var indicator = GetDefaultEmplacementIndicator();
			// The default is null when no emplacements exist.
			if(indicator != null)
			{
				indicator.Select();
			}
		}

		void OnSelectedEmplacementChanged(ISelectableUI selectableUI)
		{
			// Identify the information display component.
			var emplacementIndicator = selectableUI as EmplacementIndicator;

			// Identify the shown data of the selected emplacement indicator.
			var shownData = emplacementIndicator == null ? null : emplacementIndicator.EmplacementDataHandler;
			
			_SelectedEmplacementGuiData.SetData(shownData);
			_SelectedEmplacementGuiData.SetSelected(shownData != null);

			_EmplacementPropertiesGuiData.SetData(shownData);
		}

		/// <summary>
		/// Prefers the first emplacement that is upgrading, otherwise the first one; returns null
		/// when the list is empty.
		/// </summary>
		EmplacementIndicator GetDefaultEmplacementIndicator()
		{
			EmplacementIndicator emplacementIndicatorToReturn = null;

			for(int index = 0; emplacementIndicatorToReturn == null && index < _Indicators.Count; index++)
			{
				var emplacementIndicator = _Indicators[index];
				if(emplacementIndicator.EmplacementDataHandler.IsUpgrading())
				{
					emplacementIndicatorToReturn = emplacementIndicator;
				}
			}

			if(emplacementIndicatorToReturn == null && _Indicators.Count > 0)
			{
				emplacementIndicatorToReturn = _Indicators[0];
			}

			return emplacementIndicatorToReturn;
		}
		
		#endregion
	}
}
