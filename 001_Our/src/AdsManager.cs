using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Our
{
	/// <summary>
	/// Plays rewarded ads through the first ad service provider in the scene that this platform
	/// supports, and tells listeners when an ad starts and ends.
	/// </summary>
	public class AdsManager
	{
		#region Constant and Static Fields
		private const string TAG = "AdsManager: ";

		private static AdsManager _Instance;
		#endregion


		#region Fields
		private IAdServiceProvider _Provider;
		#endregion


		#region Events
		//! raised when an ad is about to be shown.
		public event Action OnStartViewingAd;

		//! raised by the provider when an ad has ended, with how it ended.
		public event Action<DisplayAdResult> OnViewingAdFinished;
		#endregion


		#region Getters
		public static AdsManager Get()
		{
			if (_Instance == null)
			{
				_Instance = new AdsManager();
			}

			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		//! picks the provider among those in the scene now and starts it (providers ignore a second start).
		public void Initialize()
		{
			_Provider = null;
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
			{
				IAdServiceProvider provider = behaviour as IAdServiceProvider;
				if (provider != null && provider.IsSupported)
				{
					_Provider = provider;
					break;
				}
			}

			if (_Provider == null)
			{
				Debug.LogWarning(TAG + "No ad service provider supported on this platform; ads are never ready.");
				return;
			}

			_Provider.Initialize();
		}


		public bool IsReady(string zoneType)
		{
			return _Provider != null && _Provider.IsReady(zoneType);
		}


		//! shows an ad when one is ready; onAdFinished then gets how it ended. Nothing happens when none is ready.
		public void Show(string zoneType, Action<DisplayAdResult> onAdFinished)
		{
			if (!IsReady(zoneType))
			{
				Debug.LogWarning(TAG + "No ad ready for zone " + (zoneType ?? "(default)") + ".");
				return;
			}

			if (OnStartViewingAd != null)
			{
				OnStartViewingAd();
			}

			_Provider.Show(zoneType, onAdFinished);
		}


		//! called by the provider when an ad has ended.
		public void RaiseOnAdViewingFinished(DisplayAdResult result)
		{
			if (OnViewingAdFinished != null)
			{
				OnViewingAdFinished(result);
			}
		}
		#endregion
	}
}
