/*
 * Shows one cover type's name, icon and created-over-capacity count, and raises
 * _OnCoverButtonClicked with that cover when any of its buttons is clicked. Awake looks up the
 * labels, icon and buttons by their IDs and hooks every button, so RebuildGUI and
 * UpdateTutorialImportantButton depend on it having run. The count follows the cover's
 * _OnCreatedCoversCountChanged event. That subscription exists only while the parent screen is
 * visible, and it is moved from the old cover to the new one around each data change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// One cover type in the cover institute's list: its name, icon and the covers in stock out of
	/// the capacity; its button reports the cover through _OnCoverButtonClicked.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class BuildingScreenCoverCoverIndicator : GuiDataComponentBase
	{
		#region Types

		public delegate void OnCoverButtonClickedDelegate(CoverDataHandlerBase coverData);

		#endregion // Types

		#region Constants -> Private

		private const string TAG = "BuildingScreenCoverCoverIndicator: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _CoverNameLabelComponentID = "cover_name_label";

		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		private string _CoverIconComponentID = "cover_icon";

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		private string _CoversCountLabelComponentID = "covers_count_label";

		[SerializeField]
		[RequiredComponentID(typeof(Button), true)]
		private string _CoverButtonComponentID = "cover_button";

		#endregion // Fields -> Serialized

		#region Fields -> Public

		public event OnCoverButtonClickedDelegate _OnCoverButtonClicked;

		#endregion // Fields -> Public

		#region Fields -> Private

		private Text _CoverNameLabel;
		private Image _CoverIcon;
		private Text _CoversCountLabel;
		/// <summary>
		/// Holds every component registered under the button ID, not just the first; Awake gives
		/// each one the same click handler.
		/// </summary>
		private List<Button> _CoverButtons;

		#endregion // Fields -> Private

		#region Properties -> Public

		public CoverDataHandlerBase CoverData
		{
			// Null when Data is not a cover handler; RebuildGUI and the subscription helpers then
			// do nothing.
			get { return Data as CoverDataHandlerBase; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		/// <summary>
		/// The tutorial knows the cover's button as "button_create_" and the cover type ID.
		/// </summary>
		public void UpdateTutorialImportantButton()
		{
			// Needs Awake to have filled _CoverButtons, and CoverData to be set, because the ID is
			// built from its type ID. Buttons without the tutorial component are skipped.
			foreach (Button button in _CoverButtons) {
				TutorialImportantButtonUIComponent tutorialImportantButton = button.GetComponent<TutorialImportantButtonUIComponent>();
				if (tutorialImportantButton != null) {
					tutorialImportantButton.ID = "button_create_" + CoverData.GameDataTypeID;
				}
			}
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void RebuildGUI()
		{
			// With 3 covers created and a capacity of 5, the count reads "3/5". Without a cover
			// nothing is rewritten, so the labels keep their old text.
			if (CoverData != null) {
				_CoverNameLabel.text = CoverData.CoverName;
				_CoverIcon.sprite = CoverData.CoverProfileSprite;
				// A cover not available yet has no capacity (its properties are not there to read).
				_CoversCountLabel.text = CoverData.GetCreatedCoversCount() + "/" + (CoverData.IsCoverCreated ? CoverData.GetCurrentPlayerCreatedCoversCapacity() : 0);
			}
		}

		protected override void OnScreenBecameVisible()
		{
			// The count event is hooked only while the screen shows. Becoming invisible unhooks it
			// after the base call.
			SubscribeDelegates();
			base.OnScreenBecameVisible();
		}

		protected override void OnScreenBecameInvisible()
		{
			base.OnScreenBecameInvisible();
			UnsubscribeDelegates();
		}

		protected override void OnBeforeDataChange()
		{
			base.OnBeforeDataChange();
			// Unhooks from the cover about to be replaced, while CoverData still returns it.
			UnsubscribeDelegates();
		}

		protected override void OnAfterDataChange()
		{
			base.OnAfterDataChange();

			// The new cover is hooked only if the parent screen is visible; otherwise
			// OnScreenBecameVisible hooks it later.
			if (ParentScreen != null && ParentScreen.IsVisible) {
				SubscribeDelegates();
			}
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			base.Awake();

			_CoverNameLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoverNameLabelComponentID);
			_CoverIcon = NewComponentsWithID.GetRegisteredComponent<Image>(_CoverIconComponentID);
			_CoversCountLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_CoversCountLabelComponentID);
			_CoverButtons = NewComponentsWithID.GetRegisteredComponents<Button>(_CoverButtonComponentID);

			_CoverButtons.ForEach(b => b.onClick.AddListener(OnCoverButtonClicked));
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void SubscribeDelegates()
		{
			if (CoverData != null) {
				// Removing first keeps at most one copy of the handler on the event, however often
				// this is called.
				UnsubscribeDelegates();
				CoverData._OnCreatedCoversCountChanged += OnCreatedCoversCountChanged;
			}
		}

		private void UnsubscribeDelegates()
		{
			if (CoverData != null) {
				CoverData._OnCreatedCoversCountChanged -= OnCreatedCoversCountChanged;
			}
		}

		private void OnCoverButtonClicked()
		{
			if (_OnCoverButtonClicked != null) {
				// Passes the current CoverData, which is null when Data is not a cover.
				_OnCoverButtonClicked(CoverData);
			}
		}

		private void OnCreatedCoversCountChanged(CoverDataHandlerBase coverData, int newCoverCount, int oldCoverCount)
		{
			// The event's counts are not used; the whole view is redrawn from the cover.
			RebuildGUI();
		}

		#endregion // Methods -> Private
	}
}
