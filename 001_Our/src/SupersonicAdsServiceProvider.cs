/*
 * Wraps the Supersonic rewarded-video SDK as one persistent ad provider. Initialize reads the
 * per-platform key from the platform configuration, starts the agent and requests rewarded video.
 * SDK events are subscribed while the component is enabled, and each handler is queued to the main
 * thread, where it updates the init, showing and result flags. Show resets the result to Skipped
 * and stores an optional callback. The reward event turns the result into Completed, and a delayed
 * close step reports it through AdsManager, attaching the callback only for that one raise.
 */
using System;
using UnityEngine;
using Utilities.Concurrency;

namespace Our
{
	public class SupersonicAdsServiceProvider : MonoBehaviour, IAdServiceProvider
	{
		private const string TAG = "SupersonicAdsServiceProvider: ";
		/// <summary>
		/// Set by the first Awake; later copies destroy their GameObject.
		/// </summary>
		private static SupersonicAdsServiceProvider _Instance;
		
		[Serializable]
		public struct Configuration
		{
			public string _AndroidKey;
			public string _IosKey;
			
			public bool _ValidateIntegration;
			
			/// <summary>
			/// Returns null on any other platform, including the editor, which Initialize then
			/// reports as unsupported.
			/// </summary>
			public string GetCurrentPlatformKey()
			{
				string key = null;
				
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					key = _IosKey;
				}
				else if (Application.platform == RuntimePlatform.Android)
				{
					key = _AndroidKey;
				}
				
				return key;
			}
		}
		
		/// <summary>
		/// _Initalizing is cleared only by the init success or failure events, so Initialize is
		/// skipped while a start is pending.
		/// </summary>
		private bool _Initalizing;
		private bool _Initialized;
		
		private bool _IsAdShowing;

		private DisplayAdResult _DisplayResult;
		
		private Action<DisplayAdResult> _OnAdFinishedCallback;

		public static SupersonicAdsServiceProvider Get()
		{
			return _Instance;
		}
		
		#region MonoBehaviours
		private void Awake()
		{
			// Initialize instance :
			if (_Instance == null)
			{
				// Set static instance :
				_Instance = this;
				
				// Keep instance alive across scene changes :
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + name);
				
				//Destroy the new instance of this object :
				DestroyImmediate(gameObject);
				return;
			}
		}
		#endregion

		#region IAdServiceProvider implementation
		public Configuration GetConfiguration()
		{
			return TCPlatformConfiguration.Get().SuperSonic;
		}

		public void Initialize()
		{
			// A repeat call returns early while a start is pending or after success. After a
			// failure event both flags are false, so Initialize can run again.
			if (_Initalizing || _Initialized)
				return;
			
			_Initalizing = true;
			string superSonicAppKey;
			Configuration configuration = GetConfiguration();
			superSonicAppKey = configuration.GetCurrentPlatformKey();
			
			if (superSonicAppKey.IsEmptyOrNull())
			{
				Debug.LogWarning(TAG + "Ads service provider not supported on this runtime platform.");
				return;
			}
			
			Supersonic.Agent.start();
			
			if (GetConfiguration()._ValidateIntegration)
			{
				Supersonic.Agent.validateIntegration();
			}
			
			Supersonic.Agent.reportAppStarted();
			// The device's unique identifier is passed as the user id for rewarded video.
			Supersonic.Agent.initRewardedVideo(superSonicAppKey, SystemInfo.deviceUniqueIdentifier);
			Supersonic.Agent.shouldTrackNetworkState(true);
		}
		#endregion
		
		#region SupersonicEventSubscriber implementation
		/// <summary>
		/// Handlers are attached only while the component is enabled, so events raised while it is
		/// disabled are not received.
		/// </summary>
		private void OnEnable() 
		{
			SupersonicEvents.onRewardedVideoInitSuccessEvent += RewardedVideoInitSuccessEvent;
			SupersonicEvents.onRewardedVideoInitFailEvent += RewardedVideoInitFailEvent;
			SupersonicEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			SupersonicEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			SupersonicEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		}
		
		private void OnDisable() 
		{
			SupersonicEvents.onRewardedVideoInitSuccessEvent -= RewardedVideoInitSuccessEvent;
			SupersonicEvents.onRewardedVideoInitFailEvent -= RewardedVideoInitFailEvent;
			SupersonicEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
			SupersonicEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
			SupersonicEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
		}
		
		private void RewardedVideoInitSuccessEvent()
		{
			// Each SDK callback only queues its handler; the handler runs on the main thread,
			// where Unity calls such as Invoke are allowed.
			ThreadingHelper.Get().QueueOnMainThread(() =>
			{
				RewardedVideoInitSuccessEventImpl();
			});
		}

		private void RewardedVideoInitSuccessEventImpl()
		{
			Debug.Log(TAG + "Received event: RewardedVideoInitSuccessEvent");
			
			_Initalizing = false;
			_Initialized = true;
		}
		
		private void RewardedVideoInitFailEvent(SupersonicError obj)
		{
			ThreadingHelper.Get().QueueOnMainThread(() =>
			{
				RewardedVideoInitFailEventImpl(obj);
			});
		}

		private void RewardedVideoInitFailEventImpl(SupersonicError obj)
		{
			Debug.LogError(TAG + "Received event: RewardedVideoInitFailEvent. Error code: " + obj.getErrorCode() + " Description: " + obj.getDescription());
			_Initalizing = false;
			_Initialized = false;
		}
		
		private void RewardedVideoAdOpenedEvent()
		{
			ThreadingHelper.Get().QueueOnMainThread(() =>
			{
				RewardedVideoAdOpenedEventImpl();
			});
		}

		private void RewardedVideoAdOpenedEventImpl()
		{
			Debug.Log(TAG + "Received event: RewardedVideoAdOpenedEvent");
			_IsAdShowing = true;
		}
		
		private void RewardedVideoAdRewardedEvent(SupersonicPlacement obj)
		{
			ThreadingHelper.Get().QueueOnMainThread(() =>
			{
				RewardedVideoAdRewardedEventImpl(obj);
			});
		}

		private void RewardedVideoAdRewardedEventImpl(SupersonicPlacement obj)
		{
			Debug.Log(TAG + "Received event: RewardedVideoAdRewardedEvent");
			// Only this event sets Completed; a close without it reports the Skipped value set in
			// Show.
			_DisplayResult = DisplayAdResult.Completed;
		}
		
		private void RewardedVideoAdClosedEvent()
		{
			ThreadingHelper.Get().QueueOnMainThread(() =>
			{
				RewardedVideoAdClosedEventImpl();
			});
		}

		private void RewardedVideoAdClosedEventImpl()
		{
			Debug.Log(TAG + "Received event: RewardedVideoAdClosedEvent");
			// The result is reported 0.25 seconds later by method name, so renaming
			// SendAdClosedEvent would stop the call.
			Invoke("SendAdClosedEvent", 0.25f);
		}

		private void SendAdClosedEvent()
		{
			_IsAdShowing = false;
			if (_OnAdFinishedCallback != null)
			{
				// The callback is subscribed for just this one raise and then removed and cleared,
				// so it hears only this ad's result, and a later Show without a callback cannot
				// reuse it.
				AdsManager.Get().OnViewingAdFinished += _OnAdFinishedCallback;
			}
			AdsManager.Get().RaiseOnAdViewingFinished(_DisplayResult);
			if (_OnAdFinishedCallback != null)
			{
				AdsManager.Get().OnViewingAdFinished -= _OnAdFinishedCallback;
				_OnAdFinishedCallback = null;
			}
		}
		#endregion
		
		#region IAdServiceProvider implementation
		public bool IsReady(string adType)
		{
			// adType is not used; readiness needs a finished init, no ad on screen, and an ad the
			// SDK reports as available.
			return _Initialized && !_IsAdShowing && Supersonic.Agent.isRewardedVideoAvailable();
		}

		public void Show(string adType)
		{
			if (IsReady(adType))
			{
				// When not ready, nothing is shown, and the result and callback stay untouched, so
				// the callback is never called.
				_DisplayResult = DisplayAdResult.Skipped;
				_OnAdFinishedCallback = null;
				Supersonic.Agent.showRewardedVideo();
			}
		}
		
		public void Show(string adType, Action<DisplayAdResult> OnAdFinished)
		{
			if (IsReady(adType))
			{
				_DisplayResult = DisplayAdResult.Skipped;
				_OnAdFinishedCallback = OnAdFinished;
				Supersonic.Agent.showRewardedVideo();
			}
		}

		public bool IsShowing
		{
			get { return _IsAdShowing; }
		}

		public bool IsSupported
		{
			// Checks the platform only, not whether a key is configured.
			get { return (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer); }
		}
		#endregion
	}
}
