/*
 * Connects the game to Google Play Games and reports each outcome through SocialController events
 * tagged GPGS, without returning results to the caller. Initialize raises the initialized event at
 * once. Login and LoadUserProfile call the Play Games API asynchronously and raise success or
 * failure events from its callbacks. The expected order is Initialize, then Login, then
 * LoadUserProfile. A successful profile load fills the player object kept here and hands it to
 * SocialController.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

namespace Our
{
    public class GPGSController: MonoBehaviour, ISocialPlatform
    {
        private const string TAG = "GPGSController: ";

        private static GPGSController _Instance;
        private SocialPlayer _PlayerInfo;

        public SocialPlayer PlayerInfo
        {
            get { return _PlayerInfo; }
        }

        /// <summary>
        /// True only in an Android player. The editor and every other platform return false.
        /// </summary>
        public bool IsAvailableOnThisPlatform
        {
            get { return Application.platform == RuntimePlatform.Android; }
        }

        public static GPGSController Get()
        {
            return _Instance;
        }

        /// <summary>
        /// Keeps the first instance alive across scene loads as the shared one. A later copy
        /// destroys itself and returns before a SocialPlayer is created, so only the kept instance
        /// ever has PlayerInfo set.
        /// </summary>
        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Debug.Log(
                    TAG + "Object alredy exists in scene. Destroying duplicate: " +
                    gameObject.name);

                DestroyImmediate(gameObject);
                return;
            }

            _PlayerInfo = new SocialPlayer ();
        }

        /// <summary>
        /// Sets nothing up. It raises the initialized event right away, inside this call, so a
        /// listener that chains to Login runs before Initialize returns.
        /// </summary>
        public void Initialize()
        {
            SocialController.Get().RaiseOnInitializeEvent(SocialServiceType.GPGS);
        }

        /// <summary>
        /// Always reports true, which matches Initialize doing no setup.
        /// </summary>
        public bool IsInitialized()
        {
            return true;
        }

        /// <summary>
        /// When the user is already authenticated, Authenticate is skipped and the logged-in event
        /// is raised straight away. Otherwise the event comes later from the callback, success or
        /// failure depending on its bool result.
        /// </summary>
        public void Login()
        {
            PlayGamesPlatform.DebugLogEnabled = true;
            if (!IsLoggedIn())
            {
                PlayGamesPlatform.Instance.Authenticate((result) =>
                {
                    if (result)
                    {
                        SocialController.Get().RaiseOnLoggedInEvent(SocialServiceType.GPGS);
                    }
                    else
                    {
                        SocialController.Get().RaiseOnLoginFailedEvent(SocialServiceType.GPGS);
                    }
                    Debug.Log(result);
                });
            }
            else
            {
                SocialController.Get().RaiseOnLoggedInEvent(SocialServiceType.GPGS);
            }
        }

        public bool IsLoggedIn()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public void Logout()
        {
            PlayGamesPlatform.Instance.SignOut();
            SocialController.Get().RaiseOnLoggedOutEvent(SocialServiceType.GPGS);
        }

        /// <summary>
        /// Friends load first. Only on success is the profile built from localUser, and the friends
        /// are appended to the list _PlayerInfo already holds. The player is then passed to
        /// SocialController before the loaded event fires, so listeners see the filled data.
        /// </summary>
        public void LoadUserProfile()
        {
            PlayGamesPlatform.Instance.localUser.LoadFriends((result) =>
            {
                if (result)
                {
                    _PlayerInfo.PopulateProfileAndFriendsListFromSocialAPI(PlayGamesPlatform.Instance.localUser, SocialServiceType.GPGS);
                    SocialController.Get().SetPlayerInfo(_PlayerInfo, SocialServiceType.GPGS);
                    SocialController.Get().RaiseOnProfileDataLoadedEvent(SocialServiceType.GPGS);
                }
                else
                {
                    SocialController.Get().RaiseOnProfileDataLoadingFailedEvent(SocialServiceType.GPGS);
                }
            });
        }

        public SocialServiceType GetSocialServiceType()
        {
            return SocialServiceType.GPGS;
        }
    }
}
