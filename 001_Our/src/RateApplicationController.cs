/*
 * Decides when to offer the rate-the-app popup and records the player's answer. A single instance
 * survives scene loads, and Awake picks save keys for iOS, Android or any other platform; the last
 * choice also turns on shorter test delays. The user-initialization event and OnMissionCompleted
 * set ShouldDisplayRateMeScreen. Opening a RateUsPopupScreen clears that flag and hooks its three
 * buttons until the popup closes. Each answer stores a RateStatus through GameSaveController, and
 * "later" or "never" also store a next-ask time. CanAskUserToRateApplication compares that time
 * against the approximate server time.
 */
using System;
using UnityEngine;
using DalviVex;
using Our.UI;

namespace Our
{
    public sealed class RateApplicationController : MonoBehaviour
    {
        #region Private Data
        private const string TAG = "RateApplicationController: ";

        [Serializable]
        public struct Configuration
        {
            /// <summary>
            /// Read from the platform configuration to build the iPhone store link.
            /// </summary>
            public int _AppleAppID;
        }

        [SerializeField]
        string _TestURL = "http://games.example/";

        /// <summary>
        /// Saved as an int, so the member order fixes the stored values; NotRated, value 0, is also
        /// the default when nothing is saved.
        /// </summary>
        private enum RateStatus
        {
            NotRated,
            Rated,
            RateLater,
            RateNever,
            RateNeverEver
        }

        private const string _SaveKeyApplicationRateMeStatusIOS  = "RateMeStatusIOS";
        private const string _SaveKeyApplicationRateMeStatusAndroid  = "RateMeStatusAndroid";
        private const string _SaveKeyRateMeLaterDateTimeIOS  = "RateMeLaterDateTimeIOS";
        private const string _SaveKeyRateMeLaterDateTimeAndroid  = "RateMeLaterDateTimeAndroid";
        private const string _SaveKeyApplicationRateMeStatusTest  = "RateMeStatusTest";
        private const string _SaveKeyRateMeLaterDateTimeTest = "RateMeLaterDateTimeTest";

        /// <summary>
        /// Chosen in Awake by platform; every status and date read or write goes through these two
        /// keys.
        /// </summary>
        private string _SaveKeyRateMeStatus;
        private string _SaveKeyRateLaterDateTime;

        private bool _Testing = false;
        private bool _ShouldDisplayRateMeScreen = false;

        private const string _DisplayAfterMissionID = "1.5";

        private static RateApplicationController _Instance;

        #endregion Private Data

        #region Public Properties

        public bool ShouldDisplayRateMeScreen
        {
            get { return _ShouldDisplayRateMeScreen; }
        }

        #endregion Public Properties

        #region Public Methods

        public static RateApplicationController Get()
        {
            return _Instance;
        }

        public RateApplicationController.Configuration GetConfiguration()
        {
            return TCPlatformConfiguration.Get().RateApp;
        }
        #endregion Public Methods

        #region MonoBehaviour

        private void Awake()
        {
            // A second instance destroys its whole GameObject and returns before subscribing, so
            // only the first instance receives events.
            if (_Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _Instance = this;
            }
            else
            {

                DestroyImmediate(this.gameObject);
                return;
            }

            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusIOS;
                    _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeIOS;
                    break;
                case RuntimePlatform.Android:
                    _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusAndroid;
                    _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeAndroid;
                    break;
                // Any other platform uses the test keys and shortens the later and never delays to
                // minutes.
                default:
                    _SaveKeyRateMeStatus = _SaveKeyApplicationRateMeStatusTest;
                    _SaveKeyRateLaterDateTime = _SaveKeyRateMeLaterDateTimeTest;
                    _Testing = true;
                    break;
            }
            
            ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
            ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;

            GameController.Get()._OnUserInitializationFinished += OnUserIsAuthenticated;
        }

        /// <summary>
        /// Covers a player who already earned at least one star on the _DisplayAfterMissionID
        /// mission but never answered: with data initialized and the save ready, a NotRated status
        /// raises the flag.
        /// </summary>
        private void OnUserIsAuthenticated()
        {
            if (GameData.Get().DataInitialized)
            {
                MissionConfiguration missionData = GameData.Get().MissionDatabaseHandler.FindMissionData(_DisplayAfterMissionID);

                if (missionData != null && missionData.GetPlayerStarResult() > 0 && GameSaveController.Get().IsGameSaveReady)
                {
                    if (GetRateMeStatus() == RateStatus.NotRated)
                        _ShouldDisplayRateMeScreen = true;
                }
            }
        }

        private void OnDestroy()
        {
            GameController.Get()._OnUserInitializationFinished -= OnUserIsAuthenticated;

            ScreenBase._OnAnyScreenOpened -= OnAnyScreenOpened;
            ScreenBase._OnAnyScreenClosed -= OnAnyScreenClosed;
        }
        #endregion MonoBehaviour

        #region Public Methods

        /// <summary>
        /// Nothing happens unless CanAskUserToRateApplication allows it. A NotRated player is asked
        /// after earning any star on the _DisplayAfterMissionID mission. A player whose later or
        /// never delay has passed is asked after earning _MaxStars on any mission.
        /// </summary>
        public void OnMissionCompleted(MissionConfiguration missionData)
        {
            if (CanAskUserToRateApplication())
            {
                if (GetRateMeStatus() == RateStatus.NotRated && missionData.MissionID == _DisplayAfterMissionID && missionData.GetPlayerStarResult() > 0)
                {
                    _ShouldDisplayRateMeScreen = true;
                }
                else if (GetRateMeStatus() != RateStatus.NotRated && missionData.GetPlayerStarResult() >= MissionConfiguration._MaxStars)
                {
                    _ShouldDisplayRateMeScreen = true;
                }
            }
        }

        #endregion Public Methods

        #region Private Methods
        
        private void OnAnyScreenOpened(ScreenBase screen)
        {
            // Clearing the flag here consumes the trigger once the popup opens. The button
            // handlers are removed again in OnAnyScreenClosed, so repeated openings don't stack
            // them.
            if (screen is RateUsPopupScreen)
            {
                _ShouldDisplayRateMeScreen = false;
                RateUsPopupScreen rateUsScreen = screen as RateUsPopupScreen;
                rateUsScreen.OnRateNowButtonClicked += OnRateNow;
                rateUsScreen.OnRateLaterButtonClicked += OnRateLater;
                rateUsScreen.OnRateNeverButtonClicked += OnRateNever;
            }           
        }

        private void OnAnyScreenClosed(ScreenBase screen)
        {
            if (screen is RateUsPopupScreen)
            {
                RateUsPopupScreen rateUsScreen = screen as RateUsPopupScreen;
                rateUsScreen.OnRateNowButtonClicked -= OnRateNow;
                rateUsScreen.OnRateLaterButtonClicked -= OnRateLater;
                rateUsScreen.OnRateNeverButtonClicked -= OnRateNever;
            }
        }

        private void OnRateNow()
        {
            // Rated makes CanAskUserToRateApplication return false from then on.
            Application.OpenURL(GetURL());

            SetRateMeStatus(RateStatus.Rated);
        }

        private void OnRateLater()
        {
            // The next ask comes one day later, or ten minutes later when testing.
            if(_Testing)
                SetNextRateMeDateTime(0, 0, 10);
            else
                SetNextRateMeDateTime(1, 0, 0);

            SetRateMeStatus(RateStatus.RateLater);
        }

        private void OnRateNever()
        {
            RateStatus rateEnumStatus = GetRateMeStatus();

            // Two refusals end it. The first sets RateNever with a 14-day delay, or one hour when
            // testing. A refusal while already RateNever sets RateNeverEver, which is never asked
            // again.
            if (rateEnumStatus == RateStatus.RateNever)
                SetRateMeStatus(RateStatus.RateNeverEver);
            else
            {
                if(_Testing)
                    SetNextRateMeDateTime(0, 1, 0);
                else
                    SetNextRateMeDateTime(14, 0, 0);

                SetRateMeStatus(RateStatus.RateNever);
            }
        }

        private void SerializeToCloudStorage()
        {
            GameSaveController.Get().SerializeToCloudStorage((result) => { });
        }

        private string GetURL()
        {
            // Android links the store page for the running bundle identifier, iPhone links by the
            // configured _AppleAppID, and other platforms open _TestURL.
            if (Application.platform == RuntimePlatform.Android)
            {
                string applicationID = Application.bundleIdentifier;
                return "https://play.google.com/store/apps/details?id=" + applicationID + "&hl=en";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "itms-apps://itunes.apple.com/app/id" + GetConfiguration()._AppleAppID;
            }
            else
            {
                return _TestURL;
            }
        }

        private void SetNextRateMeDateTime(int days, int hours, int minutes)
        {
            // The time is taken from Cloud's approximate server time, not the device clock.
            // Example: days 1 saves that server time plus 24 hours.
            TimeSpan timeFromNow = new TimeSpan(days, hours, minutes, 0);
            DateTime nextRateTime = Cloud.Get().ApproximateServerTime.Add(timeFromNow);
            GameSaveController.Get().SetString(_SaveKeyRateLaterDateTime, ConvertDateTimeToString(nextRateTime));
        }
        
        private RateStatus GetRateMeStatus()
        {
            return (RateStatus)GameSaveController.Get().GetInt(_SaveKeyRateMeStatus, (int)RateStatus.NotRated);
        }

        private void SetRateMeStatus(RateStatus newStatus)
        {
            GameSaveController.Get().SetInt(_SaveKeyRateMeStatus, (int)newStatus);
        }

        private DateTime GetRateLaterDateTime()
        {
            // A missing date defaults to the current server time, so a delayed status with no
            // saved date can be asked at once.
            string dateTimeString = GameSaveController.Get().GetString(_SaveKeyRateLaterDateTime, ConvertDateTimeToString(Cloud.Get().ApproximateServerTime));
            return DateTime.Parse(dateTimeString);
        }

        private bool CanAskUserToRateApplication()
        {
            // RateLater and RateNever wait for their saved time; Rated, RateNeverEver and unknown
            // values block asking.
            RateStatus rateEnumStatus = GetRateMeStatus();

            switch (rateEnumStatus)
            {
                case RateStatus.NotRated:
                    return true;
                case RateStatus.Rated:
                    return false;
                case RateStatus.RateLater:
                case RateStatus.RateNever:
                    return Cloud.Get().ApproximateServerTime >= GetRateLaterDateTime();
                case RateStatus.RateNeverEver:
                    return false;
                default:
                    return false;
            }
        }
        #endregion Private Methods

        private string ConvertDateTimeToString(DateTime dateTime)
        {
            // The "g" pattern keeps date, hours and minutes but drops seconds, and both it and
            // DateTime.Parse use the current culture.
            return dateTime.ToString("g");
        }
    }
}
