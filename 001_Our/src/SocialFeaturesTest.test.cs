/*
 * Runs one social service end to end as a manual test. The service is picked in the inspector and
 * driven through initialize, login, profile load, and a save and reload via SocialController. Each
 * step is started from the event handler of the step before it. OnGUI then draws the loaded
 * player's name, picture and friends list.
 */
using UnityEngine;
using GooglePlayGames;
using Our;

namespace Our
{
    public class SocialFeaturesTest : MonoBehaviour
    {
        private const string TAG = "SocialFeaturesTest: ";

        /// <summary>
        /// Chosen in the inspector. Only Facebook, GPGS and GameCenter are handled.
        /// </summary>
        public SocialServiceType serviceBeingTested;

        private SocialPlayer _Player;

        /// <summary>
        /// Subscribing before Initialize matters because GPGS raises its initialized event
        /// synchronously inside Initialize. Subscribing afterwards would miss it.
        /// </summary>
        void Start()
        {
            GooglePlayGames.OurUtils.Logger.DebugLogEnabled = true;
            Debug.developerConsoleVisible = true;

            SocialController.Get().OnServiceInitialized += OnServiceInit;
            SocialController.Get().OnServiceLoggedIn += OnServiceLogin;
            SocialController.Get().OnServiceLogInFailed += OnServiceLoginFailed;
            SocialController.Get().OnServiceProfileDataLoaded += OnServiceProfileLoaded;

          switch(serviceBeingTested)
          {
            case SocialServiceType.Facebook:
                SocialController.Get().GetFacebook().Initialize();
            break;

            case SocialServiceType.GPGS:
                SocialController.Get().GetGPGS().Initialize();
            break;

            case SocialServiceType.GameCenter:
                SocialController.Get().GetGameCenter().Initialize();
            break;
          }

            // The debug service is always initialized. Its type is not matched in OnServiceInit,
            // so it is never logged in from here.
            SocialController.Get().GetDebug().Initialize();
        }

        private void OnServiceLoginFailed(SocialServiceType obj)
        {
            Debug.Log("failed to login.");
        }

        /// <summary>
        /// Moves the service that just finished initializing on to login.
        /// </summary>
        private void OnServiceInit(SocialServiceType serviceType)
        {
            switch(serviceType)
            {
            case SocialServiceType.Facebook:
                SocialController.Get().GetFacebook().Login();
                break;
               
            case SocialServiceType.GPGS:
                SocialController.Get().GetGPGS().Login();
                break;

            case SocialServiceType.GameCenter:
                SocialController.Get().GetGameCenter().Login();
                break;
            }
        }

        /// <summary>
        /// Moves a logged-in service on to loading its profile.
        /// </summary>
        private void OnServiceLogin(SocialServiceType serviceType)
        {
            switch(serviceType)
            {
                case SocialServiceType.Facebook:
                SocialController.Get().GetFacebook().LoadUserProfile();
                break;
                    
                case SocialServiceType.GPGS:
                SocialController.Get().GetGPGS().LoadUserProfile();
                break;

                case SocialServiceType.GameCenter:
                SocialController.Get().GetGameCenter().LoadUserProfile();
                break;
            }
        }

        /// <summary>
        /// After saving, _Player is replaced by the copy loaded back with the profile's ID. The GUI
        /// therefore shows data that went through SocialController's save and load.
        /// </summary>
        private void OnServiceProfileLoaded(SocialServiceType serviceType)
        {
            switch(serviceType)
            {
            case SocialServiceType.Facebook:
                _Player = SocialController.Get().GetFacebook().PlayerInfo;
                break;
               
            case SocialServiceType.GPGS:
                _Player = SocialController.Get().GetGPGS().PlayerInfo;  
                break;

            case SocialServiceType.GameCenter:
                _Player = SocialController.Get().GetGameCenter().PlayerInfo;        
                break;
            }

            SocialController.Get().Save();

            _Player = SocialController.Get().Load(_Player.UserProfile.ID);

        }

        /// <summary>
        /// Shows "NULL still" until a profile has loaded. After that it draws the labels, the
        /// picture if present, and one row per friend in a column at x=300.
        /// </summary>
        void OnGUI()
        {
            if (_Player != null)
            {
                GUI.Label(new Rect(50, 50, 200, 100), PlayGamesPlatform.Instance.localUser.userName);
                GUI.Label(new Rect(50, 50, 200, 100), _Player.UserProfile.ToString() == null ? "guest" : _Player.UserProfile.ToString());
                if (_Player.UserProfile.Picture)
                {
                    GUI.DrawTexture(new Rect(50, 160, 50, 50), _Player.UserProfile.Picture);
                }
                
                GUILayout.BeginArea(new Rect(300, 100, 200, 800));
                GUILayout.BeginVertical();


                foreach (SocialProfile friend in _Player.FriendsList.Friends)
                {

                        GUILayout.Label(new GUIContent(friend.Name, friend.Picture));
                }
                GUILayout.EndVertical();
                GUILayout.EndArea();
            }
            else
            {
                GUI.Label(new Rect(50, 50, 200, 100), "NULL still" );
            }
        }

        /// <summary>
        /// Removes the four handlers added in Start so SocialController's events no longer
        /// reference this destroyed object.
        /// </summary>
        void OnDestroy()
        {
            SocialController.Get().OnServiceInitialized -= OnServiceInit;
            SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
            SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
            SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;

        }
    }
}
