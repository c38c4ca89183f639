/*
 * Wraps a Button and reports each click through OnButtonSelected, passing itself so the listener
 * can read MissionScene, the scene name set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Our;

namespace Our.UI
{
	[RequireComponent(typeof(Button))]
	public class MissionButton : MonoBehaviour
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "MissionButton: ";

		//-------------------------------------------------------------
		// Delegates and events.
		//-------------------------------------------------------------

		public delegate void OnButtonSelectedDelegate(MissionButton missionButton);

		public OnButtonSelectedDelegate OnButtonSelected;

		//-------------------------------------------------------------
		// Fields - Serialized.
		//-------------------------------------------------------------
		
		[SerializeField] private string _MissionScene = string.Empty;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected void Awake()
		{
			// RequireComponent should keep a Button present. If it is still missing, Awake logs an
			// error and attaches no listener.
			Button = GetComponent<Button>();
			if(Button == null)
			{
				Debug.LogError(TAG + "No button present!");
				return;
			}
			
			Button.onClick.AddListener(OnButtonClick);
		}

		private void OnButtonClick()
		{
			// With no listener attached, a click does nothing.
			if (OnButtonSelected != null)
			{
				OnButtonSelected(this);
			}
		}

		//-------------------------------------------------------------
		// Properties.
		//-------------------------------------------------------------

		public string MissionScene { get { return _MissionScene; } }
		/// <summary>
		/// Assigned in Awake, so it is null before Awake runs.
		/// </summary>
		public Button Button { get; private set; }
	}
}
