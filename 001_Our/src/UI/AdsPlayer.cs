/*
 * A singleton that plays one rewarded ad at a time through AdsManager. It invokes the caller's
 * callback only when the ad is watched to completion. The component's enabled flag serves as the
 * "ad in progress" state: OpenAd sets it, and both the completed path and the skipped/failed path
 * clear it along with the stored callback. When no ad is ready, or playback fails, a general
 * message is shown through GamePurchaseManager using the icon passed to OpenAd.
 */
using UnityEngine;

namespace Our.UI
{
	public class AdsPlayer : MonoBehaviour
	{
        public delegate void OnWholeAdWatchedDelegate();

		static AdsPlayer _Instance = null;

		[SerializeField]
        GamePurchaseManager.GeneralMessageConfiguration _NoAdsAvailableWarningConfig = new GamePurchaseManager.GeneralMessageConfiguration();

        private const string TAG = "AdsPlayer: ";

        OnWholeAdWatchedDelegate _OnWholeAdWatched;
        Sprite _IconForMessages;

		bool IsDisplayed
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

        public static AdsPlayer Get()
		{
			return _Instance;
		}

        public void OpenAd(OnWholeAdWatchedDelegate onWholeAdWatched, Sprite iconForMessages)
        {
			if(IsDisplayed)
			{
				Debug.LogError("Displaying ad while another is aleardy displayed.");
			}

            _OnWholeAdWatched = onWholeAdWatched;
            _IconForMessages = iconForMessages;
			IsDisplayed = true;

			// No ad is ready: the state and callback are cleared first and then the warning is
			// shown, so the callback is never invoked.
			if(!IsAdAvailable())
			{
				OnSkippedOrFailedAd();

				ShowWarningAboutNoAvailableAds();
			}
			else
			{
				// AdsManager reports the outcome to OnAdFinished; the same null first argument is
				// used in IsAdAvailable.
				AdsManager.Get().Show(null, OnAdFinished);
			}
        }

        public void ShowWarningAboutNoAvailableAds(Sprite icon)
        {
            // The icon is written into the shared config, so it stays there for later messages
            // until it is overwritten.
            _NoAdsAvailableWarningConfig._Icon = icon;
            GamePurchaseManager.Get().ShowGeneralMessage(_NoAdsAvailableWarningConfig);
        }

        void ShowWarningAboutNoAvailableAds()
        {
            ShowWarningAboutNoAvailableAds(_IconForMessages);
        }

        public bool IsAdAvailable()
        {
			return AdsManager.Get().IsReady(null);
        }

        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError("AdsPlayer: Instance already exists on GameObject: " + gameObject.name);
                return;
            }

            AdsManager.Get().Initialize();
        }

        protected void Start()
        {
			// Disabling the component here marks that no ad is playing when the scene starts.
			IsDisplayed = false;
        }

        void OnAdFinished(DisplayAdResult result)
        {
			if(result == DisplayAdResult.Completed)
            {
                OnCompletedAd();
            }
            else if(result == DisplayAdResult.Failed)
            {
                ShowWarningAboutNoAvailableAds();
                OnSkippedOrFailedAd();
            }
            else
            {
                OnSkippedOrFailedAd();
            }
        }

        void OnSawAdDebugButtonClicked()
        {
			OnAdFinished(DisplayAdResult.Completed);
		}

		void OnSkipButtonClicked()
		{
            OnAdFinished(DisplayAdResult.Skipped);
        }

        void OnCompletedAd()
        {
			if(!IsDisplayed)
			{
				Debug.LogError("ASSERT");
			}

            // The callback is copied and cleared, and the state reset, before it runs. That way
            // the callback can call OpenAd again without its new state being wiped afterwards.
            OnWholeAdWatchedDelegate onWholeAdWatched = _OnWholeAdWatched;
            _OnWholeAdWatched = null;
			IsDisplayed = false;

            if(onWholeAdWatched != null)
            {
                onWholeAdWatched();
            }
        }

        void OnSkippedOrFailedAd()
        {
			if(!IsDisplayed)
			{
				Debug.LogError("ASSERT");
			}

            _OnWholeAdWatched = null;
            IsDisplayed = false;
        }
    }
}
