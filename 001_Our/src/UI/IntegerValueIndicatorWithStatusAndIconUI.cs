/*
 * Shows an integer with an icon, coloured by a status: ValueColor while it is fulfilled, the
 * unfulfilled colour otherwise. Components are looked up by ID through a
 * NewRequiredComponentsWithID that is added on demand. Awake finds the value text and colours it.
 * SetValue finds it again if needed, sets the text and status, and recolours. Setting ValueColor
 * recolours at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// An integer value with an icon and a status: a fulfilled value (e.g. a price the player can
	/// pay) is shown in ValueColor, an unfulfilled one in the warning colour.
	/// </summary>
	public class IntegerValueIndicatorWithStatusAndIconUI : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "IntegerValueIndicatorWithStatusAndIconUI: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		[RequiredComponentID(typeof(Text), true)]
		protected string _ValueTextComponentID = "value_text";

		[SerializeField]
		[RequiredComponentID(typeof(RectTransform), true)]
		protected string _IconParentComponentID = "icon_parent";

		[SerializeField]
		[RequiredComponentID(typeof(Image), true)]
		protected string _IconImageComponentID = "icon_image";

		[SerializeField]
		private Color _ValueColor = Color.white;

		[SerializeField]
		private Color _UnfulfilledValueColor = Color.red;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private NewRequiredComponentsWithID _NewComponentsWithID;

		private Text _ValueText;

		/// <summary>
		/// Starts fulfilled, so the value colour is used until SetValue says otherwise.
		/// </summary>
		private bool _Status = true;

		#endregion // Fields -> Private

		#region Properties -> Public

		public Color ValueColor
		{
			get { return _ValueColor; }
			set
			{
				_ValueColor = value;
				// Recolouring runs either way, but the new colour is visible only while the status
				// is fulfilled.
				UpdateValueColor();
			}
		}

		#endregion // Properties -> Public

		#region Properties -> Protected

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null) {
					// GetOrAddComponent lets the lookups work even on an object that lacks the
					// component.
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		#endregion // Properties -> Protected

		#region Methods -> Public

		/// <summary>
		/// Puts a copy of the icon prefab under the icon parent.
		/// </summary>
		public void Initialize(RectTransform iconPrefab)
		{
			if (iconPrefab != null) {
				// Passing false to SetParent keeps the copy's local layout values instead of its
				// world position.
				GameObject icon = OurPrefabUtils.Instatiate(iconPrefab.gameObject) as GameObject;
				icon.transform.SetParent(NewComponentsWithID.GetRegisteredComponent<RectTransform>(_IconParentComponentID), false);
			}
		}

		public void Initialize(Sprite icon)
		{
			NewComponentsWithID.GetRegisteredComponent<Image>(_IconImageComponentID).sprite = icon;
		}

		public void SetValue(int value, bool status)
		{
			// The text is the plain number, e.g. 250 shows "250"; the other overload lets a caller
			// pass its own text.
			SetValue(value, value.ToString(), status);
		}

		public void SetValue(int value, string valueString, bool status)
		{
			// The value text is fetched here too, in case Awake has not found it yet.
			UpdateComponentsWithID();

			_ValueText.text = valueString;
			_Status = status;
			UpdateValueColor();
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected void Awake()
		{
			UpdateComponentsWithID();
			UpdateValueColor();
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void UpdateComponentsWithID()
		{
			// The text is cached once found; until then every call searches again.
			if (_ValueText == null) {
				_ValueText = NewComponentsWithID.GetRegisteredComponent<Text>(_ValueTextComponentID);
			}
		}

		private void UpdateValueColor()
		{
			// With no text found yet, the colour is applied on a later SetValue.
			if (_ValueText != null) {
				_ValueText.color = _Status ? _ValueColor : _UnfulfilledValueColor;
			}
		}

		#endregion // Methods -> Private
	}
}
