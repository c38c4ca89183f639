using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Our.UI
{
	/// <summary>
	/// Full-screen cover that fades out (to opaque) and in again: opened while fading out or faded
	/// out, closed once faded in. Callers hook the moment the screen is covered through
	/// FadeDelegates.OnFadeOut, e.g. to load a scene.
	/// </summary>
	public class FadeScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "FadeScreen: ";

		#endregion // Constants -> Private

		#region Classes -> Public

		public class FadeDelegates
		{
			/// <summary>
			/// Called once the screen is fully covered.
			/// </summary>
			public Action OnFadeOut;
		}

		#endregion // Classes -> Public

		#region Static Fields -> Private

		static FadeScreen _Instance = null;

		#endregion // Static Fields -> Private

		#region Fields -> Serialized

		[SerializeField] float _FadeDuration = 0.5f;

		#endregion // Fields -> Serialized

		#region Fields -> Private

		FadeDelegates _CurrentFadeDelegates = new FadeDelegates();
		float _TargetAlpha = 0f;
		bool _IsFading = false;
		bool _FadeInWhenFadedOut = false;
		string _SceneToLoad = null;

		#endregion // Fields -> Private

		#region Static Properties -> Public

		public static FadeDelegates CurrentFadeDelegates
		{
			get { return _Instance._CurrentFadeDelegates; }
		}

		public static bool IsFadedOut
		{
			get { return _Instance != null && _Instance.IsOpenedOrOpening && !_Instance._IsFading && _Instance._TargetAlpha == 1f; }
		}

		public static bool IsFading
		{
			get { return _Instance != null && _Instance._IsFading; }
		}

		#endregion // Static Properties -> Public

		#region Static Methods -> Public

		public static FadeScreen Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Fades out, calls the current delegates (or loads the scene given by
		/// LoadSceneWhenFadedOut) and fades in again.
		/// </summary>
		public static void StartFade()
		{
			StartFadeOut(new FadeDelegates(), true);
			_Instance._FadeInWhenFadedOut = true;
		}

		/// <param name="blockInput">Whether the cover takes the pointer input while it is shown.</param>
		public static void StartFadeOut(FadeDelegates fadeDelegates, bool blockInput)
		{
			_Instance.Fade(1f, fadeDelegates, blockInput);
		}

		public static void StartFadeIn(FadeDelegates fadeDelegates, bool blockInput)
		{
			_Instance.Fade(0f, fadeDelegates, blockInput);
		}

		/// <summary>
		/// The scene is loaded once the screen is covered, instead of fading in again.
		/// </summary>
		public static void LoadSceneWhenFadedOut(string sceneName)
		{
			if (IsFadedOut) {
				SceneManager.LoadScene(sceneName);
			}
			else {
				_Instance._SceneToLoad = sceneName;
			}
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
		}

		protected void Update()
		{
			if (!_IsFading) {
				return;
			}

			CanvasGroup.alpha = _FadeDuration > 0f ? Mathf.MoveTowards(CanvasGroup.alpha, _TargetAlpha, Time.unscaledDeltaTime / _FadeDuration) : _TargetAlpha;

			if (CanvasGroup.alpha == _TargetAlpha) {
				_IsFading = false;

				if (_TargetAlpha == 1f) {
					OnFadedOut();
				}
				else {
					CloseScreen();
				}
			}
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void Fade(float targetAlpha, FadeDelegates fadeDelegates, bool blockInput)
		{
			_CurrentFadeDelegates = fadeDelegates ?? new FadeDelegates();
			_FadeInWhenFadedOut = false;

			// Fading in a screen that is not covered has nothing to do.
			if (targetAlpha == 0f && !IsOpenedOrOpening) {
				return;
			}

			if (!IsOpenedOrOpening) {
				CanvasGroup.alpha = 0f;
				OpenScreen();
			}

			CanvasGroup.blocksRaycasts = blockInput;
			_TargetAlpha = targetAlpha;
			_IsFading = true;
		}

		private void OnFadedOut()
		{
			if (_CurrentFadeDelegates.OnFadeOut != null) {
				_CurrentFadeDelegates.OnFadeOut();
			}

			if (!_SceneToLoad.IsEmptyOrNull()) {
				string sceneName = _SceneToLoad;
				_SceneToLoad = null;
				SceneManager.LoadScene(sceneName);
			}
			else if (_FadeInWhenFadedOut) {
				Fade(0f, null, true);
			}
		}

		#endregion // Methods -> Private
	}
}
