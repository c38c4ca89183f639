/*
 * Base component for the panel that shows a military base building's info. Awake resolves the
 * panel root, the level text and the description text by ID. Open and Close set or clear
 * BuildingDataHandler, show or hide the root, and bracket that change with the overridable
 * OnBeforeDataChange and OnAfterDataChange hooks. RebuildGUI fills the texts from the current
 * handler, and Open does not call it.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Military Base Info, purpose is to delegate Instantiation of BuildingInfo.
	/// Derrived classes facilitate purposes such as displaying additional building info
	/// Also derrived classes allow decoupling inital upgrade/finsih_upgrade logic from UI displayment logic.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class MilitaryBaseBuildingInfoBase : MonoBehaviour
	{
		/// <summary>
		/// Building this info displays.
		/// </summary>
		public BuildingDataHandlerBase BuildingDataHandler { get; private set; }

		private const string TAG = "MilitaryBaseBuildingInfoBase: ";

		private const bool CheckForErrors = true;

		#region Component Ids
		[SerializeField][RequiredComponentID(typeof(Transform), true                              )] protected string _InfoParentComponentID = "info_parent";
		/// <summary>
		/// FormerlySerializedAs keeps values that were saved under the old field name.
		/// </summary>
		[SerializeField][RequiredComponentID(typeof(Text), true)][FormerlySerializedAs("_LevelLabelComponentID")] 
		                                                                                             protected string _LevelTextComponentID = "level_text";
		[SerializeField][RequiredComponentID(typeof(Text), true                                   )] protected string _DescriptionTextComponentID = "description_text";
		#endregion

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

		private Transform _InfoParent;
		private Text _LevelText;
		private Text _DescriptionText;

		private NewRequiredComponentsWithID _NewComponentsWithID;

		private void UpdateComponentsWithID()
		{
			_InfoParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_InfoParentComponentID);
			_LevelText = NewComponentsWithID.GetRegisteredComponent<Text>(_LevelTextComponentID);
			_DescriptionText = NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionTextComponentID);
		}

		public int GetIndicatedBuildingLevel()
		{
			// Levels below 1 display as 1, so a level 0 building reads 1.
			return Mathf.Max(1, BuildingDataHandler.BuildingLevel);
		}

		public void Open(BuildingDataHandlerBase buildingDataHandler)
		{
			// Subclasses see the previous handler here and the new one in OnAfterDataChange.
			OnBeforeDataChange();
			BuildingDataHandler = buildingDataHandler;
			_InfoParent.gameObject.SetActive(true);
			OnAfterDataChange();
		}

		public void Close()
		{
			OnBeforeDataChange();
			BuildingDataHandler = null;
			// Close passes null, so OnAfterDataChange overrides must handle a missing handler.
			_InfoParent.gameObject.SetActive(false);
			OnAfterDataChange();
		}

		public virtual void RebuildGUI()
		{
			// Does nothing after Close, so the texts keep their last values.
			if(BuildingDataHandler != null)
			{
				_DescriptionText.text = BuildingDataHandler.BuildingInfoDescription;
				_LevelText.text = GetIndicatedBuildingLevel().ToString();
			}
		}

		protected void Awake()
		{
			// This must run before Open or Close, which both use _InfoParent.
			UpdateComponentsWithID();
		}

		protected virtual void OnBeforeDataChange()
		{
		}

		protected virtual void OnAfterDataChange()
		{
		}
	}
}
