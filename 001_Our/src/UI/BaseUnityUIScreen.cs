using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Screen built from Unity UI: a CanvasGroup for its alpha and input, and child parts looked up
	/// by ID through the screen's NewRequiredComponentsWithID.
	/// </summary>
	public class BaseUnityUIScreen : ScreenBase
	{
		#region Constants -> Private

		private const string TAG = "BaseUnityUIScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		NewRequiredComponentsWithID _ComponentsWithIDReference = null;
		CanvasGroup _CanvasGroup = null;

		#endregion // Fields -> Private

		#region Properties -> Public

		public CanvasGroup CanvasGroup
		{
			get
			{
				if (_CanvasGroup == null) {
					_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
				}
				return _CanvasGroup;
			}
		}

		#endregion // Properties -> Public

		#region Properties -> Protected

		protected NewRequiredComponentsWithID _ComponentsWithID
		{
			get
			{
				if (_ComponentsWithIDReference == null) {
					_ComponentsWithIDReference = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _ComponentsWithIDReference;
			}
		}

		#endregion // Properties -> Protected

		#region Methods -> Public

		/// <summary>
		/// Lets the screen take pointer input or not; it stays visible either way.
		/// </summary>
		public void SetInputEnabled(bool enabled)
		{
			CanvasGroup.interactable = enabled;
			CanvasGroup.blocksRaycasts = enabled;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected void SetScreenOpened(bool opened)
		{
			if (opened) {
				OpenScreen();
			}
			else {
				CloseScreen();
			}
		}

		/// <summary>
		/// Registers the parts the screen reads through _ComponentsWithID; called from Awake.
		/// </summary>
		protected virtual void OnRegisterComponentsWithID() { }

		#endregion // Methods -> Protected

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			OnRegisterComponentsWithID();
		}

		#endregion // Unity Methods
	}
}
