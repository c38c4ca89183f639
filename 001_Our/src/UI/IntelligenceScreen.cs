using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// The intelligence screen (reports on the player's multiplayer battles), opened from the base
	/// for a signed-in player.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class IntelligenceScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "IntelligenceScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private static IntelligenceScreen _Instance;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static IntelligenceScreen Get()
		{
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Unity Methods

		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();

			_ComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID).ForEach(b => b.onClick.AddListener(CloseScreen));
		}

		#endregion // Unity Methods
	}
}
