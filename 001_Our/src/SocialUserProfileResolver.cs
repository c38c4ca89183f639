using UnityEngine;
using Our;
using Our.UI;

namespace Our
{
	/// <summary>
	/// Resolves a player profile in order: platform, then init, then login, then profile load.
	/// Failures fall back to a stored or device-based profile.
	/// </summary>
	public class SocialUserProfileResolver
	{
		//consts
		private const string TAG = "SocialUserProfileResolver: ";
		
		//public keys
		private const string _LastLoginUserIdSaveString = "LastSocialServiceLoginUserId";
		
		//callback
		public delegate void FinishedDelegate( SocialPlayer player );
		private FinishedDelegate OnFinished;
		
		//local
		private SocialPlatformResolver _PlatformResolver;
		
		private SocialPlayer _Player;
		
		private ISocialPlatform _SocialPlatfrom;
		
		private bool _DelegatesRegistered = false;
		
		private bool _ShowDebugLoginOptions = false;
		
		private DebugLoginDialog _DebugLoginDialog;
		
		//////////////////////////////////////
		///  implementation
		//////////////////////////////////////
		
		public SocialUserProfileResolver( FinishedDelegate onFinishedDelegate )
		{
			OnFinished = onFinishedDelegate;
			// The platform resolver reports back to OnSocialPlatfromResolved, which starts the
			// login chain.
			_PlatformResolver = new SocialPlatformResolver( OnSocialPlatfromResolved );
		}
		
		//////////////////////////////////////
		///local lost to platform systems
		//////////////////////////////////////
		
		private void Finish( string userId, SocialServiceType type )
		{
			//build profile
			SocialPlayer player = new SocialPlayer();
			player.UserProfile = new SocialProfile( userId, type );
			
			//finish
			Finish( player );
		}
		
		private void Finish( SocialPlayer player )
		{
			// Delegates are removed before the callback so late service events cannot finish a
			// second time.
			ClearDelegates();
			
			//finish
			OnFinished( player );
		}
		
		/////////////////////////////////////
		///  resolver implementation
		/////////////////////////////////////	
		
		// to open debug login dialog
		//set showDebugLoginOptions = true;
		public void Resolve( bool showDebugLoginOptions = false)
		{
			//set debug social login
			_ShowDebugLoginOptions = showDebugLoginOptions;
			
			//start resolving social platform
			_PlatformResolver.Resolve( false );
		}
		
		//start to login user
		private void OnSocialPlatfromResolved( ISocialPlatform socialPlatform, bool fromStorage )
		{
			//error -> possible if all platform selections were canceled
			if(socialPlatform == null)
			{
				// With no platform, the device unique identifier becomes the user id.
				Finish( SystemInfo.deviceUniqueIdentifier, SocialServiceType.None );
				
				return ;
			}

			//set
			_SocialPlatfrom = socialPlatform;
			
			//reset stored player
			_Player = null;

			//read last login info
			if(fromStorage)
			{
				string userId = ReadLastUsedUserId();
				
				if(userId != null)
				{
					//create default player and inject into login process in case the login fails
					_Player = new SocialPlayer();
					// A fallback player is built from the stored id so that a failed or cancelled
					// login can still finish with the last known user.
					_Player.UserProfile = new SocialProfile(userId, _SocialPlatfrom.GetSocialServiceType());
				}
			}
			
			//begin login process
			RegisterDelegates();
			
			//initialize first
			_SocialPlatfrom.Initialize();
		}
		
		//step 1
		private void OnServiceInit( ISocialPlatform controller )
		{
			//obsolete?
			if(_SocialPlatfrom.GetSocialServiceType() != controller.GetSocialServiceType())
			{
				return ;
			}
			
			Debug.Log("SocialUserProfileResolver: Login: " + controller.GetSocialServiceType().ToString());
			
			//start login
			controller.Login();
		}
		
		//step 2
		private void OnServiceLogin( ISocialPlatform controller )
		{
			//obsolete?
			if(_SocialPlatfrom.GetSocialServiceType() != controller.GetSocialServiceType())
			{
				return ;
			}
			
			Debug.Log("SocialUserProfileResolver: Loading user profile: " + controller.GetSocialServiceType().ToString());
			
			//start loading profile
			controller.LoadUserProfile();
		}

		//step 3
		private void OnServiceProfileLoaded( ISocialPlatform controller )
		{
			//obsolete?
			if(_SocialPlatfrom.GetSocialServiceType() != controller.GetSocialServiceType())
			{
				return ;
			}
			
			Debug.Log("SocialUserProfileResolver: User profile loaded: " + controller.GetSocialServiceType().ToString());
			
			//save as last platform
			WriteLastLoginInfo( controller );
			
			//found
			_Player = controller.PlayerInfo;
		
			//now finish
			Finish( _Player );
		}
		
		//if login/loading fails
		private void OnServiceLoginFailed( ISocialPlatform controller )
		{
			//obsolete?
			if(_SocialPlatfrom.GetSocialServiceType() != controller.GetSocialServiceType())
			{
				return ;
			}
			
			//login failed
			Debug.Log("SocialUserProfileResolver: Login failed: " + controller.GetSocialServiceType().ToString());
			
			//rescue with default profile, just in case were no error but
			//the user canceled it
			if(_Player != null)
			{
				Finish( _Player );
			}
			//on fault...
			else
			{
				//ios?
				if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					//reset
					WriteLastLoginInfo( null );
					
					//which finishes the login
					Finish( SystemInfo.deviceUniqueIdentifier, SocialServiceType.None );
				}
				//else try again
				else
				{
					//clear once if error happens again (but no cancel button was clicked)
					ClearLastLoginInfo();
					
					//resolve new
					Resolve( _ShowDebugLoginOptions );
				}
			}
		}
		
		//local
		private void WriteLastLoginInfo( ISocialPlatform platform )
		{
			if(platform != null)
			{
				//login type
				PlayerPrefs.SetInt( SocialPlatformResolver._LastLoginTypeSaveString, (int) platform.GetSocialServiceType() );
				
				//basic user id will also be written
				string key = MD5Hash.Compute(_LastLoginUserIdSaveString);
				string value = StringCipher.Encrypt(SystemInfo.deviceUniqueIdentifier + platform.PlayerInfo.UserProfile.ID, SystemInfo.deviceUniqueIdentifier);
				
				PlayerPrefs.SetString( key, value );
			}
			else
			{
				PlayerPrefs.SetInt( SocialPlatformResolver._LastLoginTypeSaveString, (int) SocialServiceType.None );
				PlayerPrefs.DeleteKey( MD5Hash.Compute(_LastLoginUserIdSaveString) );
			}
		}
		
		private void ClearLastLoginInfo()
		{
			//remove all
			PlayerPrefs.DeleteKey( SocialPlatformResolver._LastLoginTypeSaveString );
			PlayerPrefs.DeleteKey( MD5Hash.Compute(_LastLoginUserIdSaveString) );
		}
		
		private string ReadLastUsedUserId()
		{
			string id;
			if(ReadLastLoginUserId( out id ))
			{
				return id;
			}
			
			return null;
		}
		
		private bool ReadLastLoginUserId( out string userId )
		{
			try
			{
				//default
				userId = null;
				
				//read
				string md5 = PlayerPrefs.GetString(MD5Hash.Compute(_LastLoginUserIdSaveString), null);
				
				//invalid?
				if(md5.IsEmptyOrNull())
				{
					return false;
				}
				
				//decrypt
				string value = StringCipher.Decrypt(md5, SystemInfo.deviceUniqueIdentifier);
				
				//valid?
				if(!value.StartsWith( SystemInfo.deviceUniqueIdentifier ))
				{
					//file corruption or wrong device id
					return false;
				}
				
				//remove device id
				userId = value.Remove(0, SystemInfo.deviceUniqueIdentifier.Length);
				
				//finish
				return true;
			}
			catch
			{
				//default
				userId = null;
				
				//except
				return false;
			}
		}
		
		private void RegisterDelegates()
		{
			//register must be 1:1
			if(!_DelegatesRegistered)
			{
				_DelegatesRegistered = true;
				
				SocialController.Get().OnServiceInitialized += OnServiceInit;
				SocialController.Get().OnServiceLoggedIn += OnServiceLogin;
				SocialController.Get().OnServiceLogInFailed += OnServiceLoginFailed;
				SocialController.Get().OnServiceProfileDataLoaded += OnServiceProfileLoaded;
			}
		}
		
		private void ClearDelegates()
		{
			//was registered before?
			if(_DelegatesRegistered)
			{
				_DelegatesRegistered = false;

				//clear delegates!
				SocialController.Get().OnServiceInitialized -= OnServiceInit;
				SocialController.Get().OnServiceLoggedIn -= OnServiceLogin;
				SocialController.Get().OnServiceLogInFailed -= OnServiceLoginFailed;
				SocialController.Get().OnServiceProfileDataLoaded -= OnServiceProfileLoaded;
			}
		}
		
		//starter interface
		private class DebugLoginDialog : DebugDialog
		{
			public const int LoginNormallyButtonID = 0;
			public const int LoginFailButtonID = 1;
			
			//////////////////////////////////
			///  interface
			//////////////////////////////////

			//constructor
			public DebugLoginDialog( DialogResultDelegate callback )
			: base(callback)
			{
				//set title
				Title = "Login debug options";
			}
			
			////////////////////////////////////!^
			/// protected PopupDialog interface
			////////////////////////////////////!^	
			
			protected override void UpdateDialog( int windowID, Rect displayRect )
			{	
				float padding = 10;	
				// Each button is half the height minus three paddings. For a height of 200, each
				// button is 200/2 - 30 = 70.
				float height = (displayRect.height / 2f) - padding * 3;
				
				if(GUI.Button( new Rect( 0, padding, displayRect.width, height ), "Login as normal..."))
				{
					OnDialogResult( this, LoginNormallyButtonID );
					
					return ;
				}
				
				padding = padding * 2 + height;
				
				// The second button sits at height - (2 * 10 + 70), so for 200 it starts at y =
				// 110.
				if(GUI.Button( new Rect( 0, displayRect.height - padding, displayRect.width, height ), "Login will fail..."))
				{
					OnDialogResult( this, LoginFailButtonID );
					
					return ;
				}
			}
		}
	}
}
