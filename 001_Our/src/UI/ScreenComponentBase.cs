using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Part of a screen: finds the screen above it, follows its visibility and reads its own child
	/// parts by ID.
	/// </summary>
	public class ScreenComponentBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "ScreenComponentBase: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		NewRequiredComponentsWithID _NewComponentsWithID = null;

		/// <summary>
		/// Whether OnScreenBecameVisible was the last visibility call, so Start never repeats it.
		/// </summary>
		bool _IsScreenVisible = false;

		#endregion // Fields -> Private

		#region Properties -> Public

		public ScreenBase ParentScreen { get; private set; }

		#endregion // Properties -> Public

		#region Properties -> Protected

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null) {
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		protected NewRequiredComponentsWithID _ComponentsWithID
		{
			get { return NewComponentsWithID; }
		}

		#endregion // Properties -> Protected

		#region Methods -> Protected

		protected void UpdateComponentsWithIDReference()
		{
			_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
		}

		protected virtual void OnSetParentScreen(ScreenBase parentScreen) { }

		protected virtual void OnScreenBecameVisible() { }

		protected virtual void OnScreenBecameInvisible() { }

		protected virtual void OnScreenOpening() { }

		protected virtual void OnScreenClosed() { }

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			UpdateParentScreen();
		}

		/// <summary>
		/// A part added under a screen that is already visible gets its visible call here; a part
		/// spawned before being parented finds its screen here.
		/// </summary>
		protected virtual void Start()
		{
			UpdateParentScreen();

			if (ParentScreen != null && ParentScreen.IsVisible && !_IsScreenVisible) {
				OnParentScreenBecameVisible();
			}
		}

		/// <summary>
		/// A part spawned as a root and then put under a screen finds its screen here, before its Start.
		/// </summary>
		protected void OnTransformParentChanged()
		{
			UpdateParentScreen();
		}

		protected void OnDestroy()
		{
			if (ParentScreen != null) {
				ParentScreen._OnScreenBecameVisible -= OnParentScreenBecameVisible;
				ParentScreen._OnScreenBecameInvisible -= OnParentScreenBecameInvisible;
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void UpdateParentScreen()
		{
			if (ParentScreen != null) {
				return;
			}

			for (Transform parent = transform; parent != null && ParentScreen == null; parent = parent.parent) {
				ParentScreen = parent.GetComponent<ScreenBase>();
			}

			if (ParentScreen != null) {
				ParentScreen._OnScreenBecameVisible += OnParentScreenBecameVisible;
				ParentScreen._OnScreenBecameInvisible += OnParentScreenBecameInvisible;
				OnSetParentScreen(ParentScreen);
			}
		}

		private void OnParentScreenBecameVisible()
		{
			_IsScreenVisible = true;
			OnScreenBecameVisible();
		}

		private void OnParentScreenBecameInvisible()
		{
			if (_IsScreenVisible) {
				_IsScreenVisible = false;
				OnScreenBecameInvisible();
			}
		}

		#endregion // Methods -> Private
	}
}
