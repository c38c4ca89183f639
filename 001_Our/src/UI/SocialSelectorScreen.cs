/*
 * A singleton screen that lets the user pick one of up to four social platforms. OpenScreen adds a
 * callback, shows only the buttons for the requested platforms and opens the screen. A button
 * click passes its platform to the pending callbacks and closes the screen unless a callback
 * reopened it. _OpenCount detects that reopen: each click handler snapshots it, triggers the
 * callback and compares afterwards. Button bindings are set in Start and removed in OnDestroy,
 * which also drops pending callbacks.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class SocialSelectorScreen : BaseUnityUIScreen
	{
		private const string TAG = "SocialSelectorScreen: ";
		
		private static SocialSelectorScreen _Instance;

		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		protected string _GoogleButtonID = "GoogleButton";
		
		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		protected string _GooglePlusButtonID = "GooglePlusButton";
		
		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		protected string _GameCenterButtonID = "GameCenterButton";
		
		[RequiredComponentIDAttribute(typeof(Button))]
		[SerializeField]
		protected string _FacebookButtonID = "FacebookButton";

		public enum SupportedSocialPlatforms
		{
			Google,
			GooglePlus,
			GameCenter,
			Facebook
		}

		public delegate void OnSocialPlatformSelectedDelegate(SupportedSocialPlatforms platform);
		protected OnSocialPlatformSelectedDelegate _OnSocialPlatformSelected;
		private int _OpenCount;
	
		public SocialSelectorScreen() : base() { ; }

		static SocialSelectorScreen()
		{
			_Instance = null;
		}
	
		public static SocialSelectorScreen Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Only the first instance registers. A duplicate logs and returns before base.Awake.
		/// </summary>
		protected override void Awake()
		{
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}
		
		private void Start()
		{
			UnityGuiUtils.BindButton(this, _GoogleButtonID, OnGoogleButtonClicked);
			UnityGuiUtils.BindButton(this, _GooglePlusButtonID, OnGooglePlusButtonClicked);
			UnityGuiUtils.BindButton(this, _GameCenterButtonID, OnGameCenterButtonClicked);
			UnityGuiUtils.BindButton(this, _FacebookButtonID, OnFacebookButtonClicked);
		}
		
		protected override void OnDestroy()
		{
			UnityGuiUtils.UnBindButton(this, _GoogleButtonID);
			UnityGuiUtils.UnBindButton(this, _GooglePlusButtonID);
			UnityGuiUtils.UnBindButton(this, _GameCenterButtonID);
			UnityGuiUtils.UnBindButton(this, _FacebookButtonID);
			
			_OnSocialPlatformSelected = null;
			
			base.OnDestroy();
		}

		public void OpenScreen(OnSocialPlatformSelectedDelegate callback, params SupportedSocialPlatforms[] platforms)
		{
			// Callbacks accumulate with +=, so two OpenScreen calls without a click in between
			// both receive the next selection.
			_OnSocialPlatformSelected += callback;
			_OpenCount++;
			
			// All buttons are hidden first so that each call shows exactly the listed platforms.
			// An empty list leaves none visible, and a repeated entry just repeats the same call.
			SetButtonEnabled(_GoogleButtonID, false);
			SetButtonEnabled(_GooglePlusButtonID, false);
			SetButtonEnabled(_GameCenterButtonID, false);
			SetButtonEnabled(_FacebookButtonID, false);
			
			foreach(var platform in platforms)
			{
				switch(platform)
				{
					case SupportedSocialPlatforms.Google:
						SetButtonEnabled(_GoogleButtonID, true);
					break;
					case SupportedSocialPlatforms.GooglePlus:
						SetButtonEnabled(_GooglePlusButtonID, true);
					break;
					case SupportedSocialPlatforms.GameCenter:
						SetButtonEnabled(_GameCenterButtonID, true);
					break;
					case SupportedSocialPlatforms.Facebook:
						SetButtonEnabled(_FacebookButtonID, true);
					break;
				}
			}
			
			OpenScreen();
		}
		
		private void OnGoogleButtonClicked()
		{
			// Example: with _OpenCount at 3, a callback that calls OpenScreen raises it to 4, so
			// the comparison fails and the reopened screen stays up. Otherwise the screen closes.
			int openCount = _OpenCount;
			TriggerCallback(SupportedSocialPlatforms.Google);
			if(openCount == _OpenCount)
				CloseScreen();
		}
		
		private void OnGooglePlusButtonClicked()
		{
			int openCount = _OpenCount;
			TriggerCallback(SupportedSocialPlatforms.GooglePlus);
			if(openCount == _OpenCount)
				CloseScreen();
		}
		
		private void OnGameCenterButtonClicked()
		{
			int openCount = _OpenCount;
			TriggerCallback(SupportedSocialPlatforms.GameCenter);
			if(openCount == _OpenCount)
				CloseScreen();
		}
		
		private void OnFacebookButtonClicked()
		{
			int openCount = _OpenCount;
			TriggerCallback(SupportedSocialPlatforms.Facebook);
			if(openCount == _OpenCount)
				CloseScreen();
		}

		private void SetButtonEnabled(string ID, bool enabled)
		{
			// Hides or shows the whole button GameObject rather than changing interactable, so
			// excluded platforms are not visible at all instead of appearing greyed out.
			Button button = NewRequiredComponentsWithID.GetRegisteredComponent<Button>(this, ID);
			button.gameObject.SetActive(enabled);
		}
		
		/// <summary>
		/// Clearing before the call means a second click before closing, or a reopen inside the
		/// callback, does not reuse the old callbacks, and a reopen keeps its new callback.
		/// </summary>
		private void TriggerCallback(SupportedSocialPlatforms platform)
		{
			OnSocialPlatformSelectedDelegate callback = _OnSocialPlatformSelected;
			if(callback != null)
			{
				_OnSocialPlatformSelected = null;
				callback(platform);
			}
		}
	}
}
