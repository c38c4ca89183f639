/*
 * A popup that shows one soldier through the sibling BuildingScreenHospitalSoldierIndicator; Open
 * swaps in the soldier and opens the popup if needed, and the close button closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Our.UI;


namespace Our.UI
{
	[RequireComponent(typeof(BuildingScreenHospitalSoldierIndicator))]
	public class BuildingScreenHospitalUnitInfoPopup : PopupScreenComponentBase
	{
		private const string TAG = "BuildingScreenHospitalUnitInfoPopup: ";

	////////////////////////////////////
	// Members
	////////////////////////////////////
		private Button _CloseButton;

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";

		private BuildingScreenHospitalSoldierIndicator	_SoldierIndicator;


		////////////////////////////////////
		// Methods
		////////////////////////////////////
		protected void UpdateComponentsWithID()
		{
			_CloseButton = NewComponentsWithID.GetRegisteredComponent<Button>(_CloseButtonComponentID);
		}

		public void Open(SoldierDataHandlerBase soldierDataHandler)
		{
			// Calling Open while the popup is already open only replaces the shown soldier.
			_SoldierIndicator.SetData(soldierDataHandler);
			
			if (!this.IsOpenedOrOpening)
			{
				OpenPopup();
			}
		}

		protected void  Awake()
		{
			base.Awake();

			this.UpdateComponentsWithID();
			
			_SoldierIndicator = this.gameObject.GetOrAddComponent<BuildingScreenHospitalSoldierIndicator>();
			
			// The listener is added once in Awake; UpdateComponentsWithID must run first so
			// _CloseButton is set.
			this._CloseButton.onClick.AddListener(ClosePopup);
		}
	}
}
