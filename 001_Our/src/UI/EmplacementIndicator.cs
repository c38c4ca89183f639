/*
 * Shows one emplacement's icon and current level and toggles its selected mark. Initialize binds
 * it to a data handler and subscribes to that handler's level changes, so each change reruns
 * RebuildGUI; OnDestroy removes that subscription. Awake routes select button clicks to Select and
 * starts the indicator unselected. Every widget is found by its ID through the
 * NewRequiredComponentsWithID component, which is fetched once and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// One emplacement in the workshop's list: its icon and level; clicking it selects it (the
	/// workshop then shows it in its selected emplacement panel).
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class EmplacementIndicator : MonoBehaviour, ISelectableUI
	{
		#region Constants -> Private

		private const string TAG = "EmplacementIndicator: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Image), true)]
		[SerializeField]
		private string _IconComponentID = "emplacement_icon";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _LevelLabelComponentID = "emplacement_level_label";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _SelectButtonComponentID = "select_button";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _SelectedMarkComponentID = "selected_mark";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		/// <summary>
		/// Stays null until the NewComponentsWithID getter first fills it.
		/// </summary>
		private NewRequiredComponentsWithID _NewComponentsWithID;

		#endregion // Fields -> Private

		#region Properties -> Public

		public OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }

		public EmplacementDataHandlerBase EmplacementDataHandler { get; private set; }

		#endregion // Properties -> Public

		#region Properties -> Protected

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				// Filled on first use, so Awake can reach the widgets without any earlier setup;
				// the component is added if the object lacks it.
				if (_NewComponentsWithID == null) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		#endregion // Properties -> Protected

		#region Methods -> Public

		/// <summary>
		/// The handler must not be null, since it is used right after assignment. The previous
		/// handler is unsubscribed first, so its level changes no longer rebuild this indicator.
		/// Calling this twice with the same handler also leaves only one subscription.
		/// </summary>
		public void Initialize(EmplacementDataHandlerBase emplacementDataHandler)
		{
			if (EmplacementDataHandler != null) {
				EmplacementDataHandler._OnEmplacementLevelChanged -= OnEmplacementLevelChanged;
			}

			EmplacementDataHandler = emplacementDataHandler;
			EmplacementDataHandler._OnEmplacementLevelChanged += OnEmplacementLevelChanged;

			gameObject.name = emplacementDataHandler.GameDataTypeID;
			RebuildGUI();
		}

		public void SetSelected(bool selected)
		{
			// Only shows or hides the mark; it tells no one about the change.
			NewComponentsWithID.GetRegisteredComponent<Transform>(_SelectedMarkComponentID).gameObject.SetActive(selected);
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected void Awake()
		{
			NewComponentsWithID.GetRegisteredComponent<Button>(_SelectButtonComponentID).onClick.AddListener(OnSelectButtonClicked);
			SetSelected(false);
		}

		/// <summary>
		/// Without this the handler would keep calling RebuildGUI on a destroyed indicator.
		/// </summary>
		protected void OnDestroy()
		{
			if (EmplacementDataHandler != null) {
				EmplacementDataHandler._OnEmplacementLevelChanged -= OnEmplacementLevelChanged;
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		/// <summary>
		/// Needs a bound handler, so this can run only after Initialize has assigned one.
		/// </summary>
		private void RebuildGUI()
		{
			NewComponentsWithID.GetRegisteredComponent<Image>(_IconComponentID).sprite = EmplacementDataHandler.Icon;
			NewComponentsWithID.GetRegisteredComponent<Text>(_LevelLabelComponentID).text = EmplacementDataHandler.CurrentLevel.ToString();
		}

		private void OnSelectButtonClicked()
		{
			this.Select();
		}

		/// <summary>
		/// Both level arguments are ignored, because RebuildGUI reads CurrentLevel again.
		/// </summary>
		private void OnEmplacementLevelChanged(int newLevel, int oldLevel)
		{
			RebuildGUI();
		}

		#endregion // Methods -> Private
	}
}
