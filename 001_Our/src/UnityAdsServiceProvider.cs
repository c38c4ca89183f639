/*
 * Implements the ad provider on top of the static Unity Ads Advertisement API, as a singleton that
 * survives scene loads. Initialize must run before Show can do anything, since Show checks both
 * initialization and zone readiness. The callback overload turns the Unity Ads result into a
 * DisplayAdResult, then reports it to the caller and to the AdsManager.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Our
{
	/// <summary>
	/// Implementation of the Ads Service Provider interface for the Unity Ads service.
	/// Check <see>http://unityads.unity3d.com/help/unity/integration-guide-unity</see> for more information on Unity Ads.
	/// </summary>
	public class UnityAdsServiceProvider : MonoBehaviour, IAdServiceProvider
	{
		private const string TAG = "UnityAdsServiceProvider: ";
		
		private static UnityAdsServiceProvider _Instance = null;

		[SerializeField]
		private bool _IsInTestMode = true;

		[SerializeField]
		protected string _UnityAdsAppID = "00000"; // This must be set as Unity Ads ID!

		public static UnityAdsServiceProvider Get()
		{
			return _Instance;
		}

		void Awake ()
		{
			if (_Instance == null) 
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			} 
			else
			{
				Debug.Log("UnityAdsServiceProvider: Object alredy exists in scene. Destroying duplicate: "+gameObject.name);
				DestroyImmediate(gameObject);
				
				return;
			}
			
			// Runs only on the surviving instance and overwrites the serialized value, so
			// Initialize always passes false for test mode.
			_IsInTestMode = false;
		}

		public bool IsShowing
		{
			get
			{
				return Advertisement.isShowing;
			}
		}

		public bool IsSupported
		{ 
			get
			{
				return Advertisement.isSupported;
			}
		}

		/// <summary>
		/// On an unsupported platform this returns without initializing, so IsReady stays false and
		/// Show never displays anything.
		/// </summary>
		public void Initialize() 
		{
			if (!Advertisement.isSupported)
				return;

			if (!Advertisement.isInitialized)
				Advertisement.Initialize(_UnityAdsAppID, _IsInTestMode);
		}

		public void Show (string zoneType) 
		{
			if (Advertisement.isInitialized && Advertisement.IsReady(zoneType))
				Advertisement.Show(zoneType);
		}

		/// <summary>
		/// If the SDK is not initialized or the zone is not ready, nothing is shown and neither
		/// callback is ever invoked. Callers that wait on OnAdFinished must check IsReady first.
		/// </summary>
		public void Show (string zoneType, Action<DisplayAdResult> OnAdFinished)
		{
			if (Advertisement.isInitialized && Advertisement.IsReady(zoneType)) 
			{
				var adsManager = AdsManager.Get();

				var options = new ShowOptions {
					resultCallback = delegate(ShowResult result) {
					
						// For each result, the caller's optional callback runs first, then the
						// manager's event. Failed maps to Failed, Skipped to Skipped and Finished
						// to Completed.
						switch(result)
						{
						case ShowResult.Failed: 
							
							if(OnAdFinished != null)
								OnAdFinished.Invoke(DisplayAdResult.Failed);
							
							adsManager.RaiseOnAdViewingFinished(DisplayAdResult.Failed);
							break;
							
						case ShowResult.Skipped: 
							
							if(OnAdFinished != null)
								OnAdFinished.Invoke(DisplayAdResult.Skipped);
							
							adsManager.RaiseOnAdViewingFinished(DisplayAdResult.Skipped);
							break;
							
						case ShowResult.Finished: 
							
							if(OnAdFinished != null)
								OnAdFinished.Invoke(DisplayAdResult.Completed);
							
							adsManager.RaiseOnAdViewingFinished(DisplayAdResult.Completed);
							break;
						}
					}
				};
				
				Advertisement.Show(zoneType, options);
			}
		}

		public bool IsReady(string zoneTyoe)
		{
			return Advertisement.IsReady(zoneTyoe);
		}
	}
}
