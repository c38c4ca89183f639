using UnityEngine;
using UnityEngine.UI;

namespace Our.UI {
	/// <summary>
	/// Platform dependent URL button. Currently supports only Android since iOS has a special package required to submit an update.
	/// </summary>
	public class PlatformDependentURLButton : MonoBehaviour {
		private const string TAG = "PlatformDependentURLButton: ";
		// Need to serialize this so it's visible In the IDE, at least for now
		[SerializeField] private UIComponents _UIComponents;
		/// <summary>
		/// Defaults to an empty URL; it must be set in the inspector for the button to lead
		/// anywhere.
		/// </summary>
		[SerializeField] private URLS _URLS = new URLS {
			_Android = string.Empty
		};

		protected void Awake() {
			this._UIComponents._Button.onClick.AddListener( this.OnButtonClicked );
		}

		/// <summary>
		/// Always opens the Android URL, whatever the running platform.
		/// </summary>
		private void OnButtonClicked() {
			#pragma warning disable 618
			Application.OpenURL( this._URLS._Android );
			#pragma warning restore 618
		}

		#region Serialized structs
		[System.Serializable]
		private struct UIComponents {
			public Button _Button;
		}

		[System.Serializable]
		private struct URLS {
			public string _Android;
		}
		#endregion
	}
}
