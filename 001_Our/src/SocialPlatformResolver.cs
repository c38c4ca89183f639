/*
 * Picks the social platform to log in with and reports it through a callback, together with
 * whether it came from the saved choice. The forced debug path answers at once with the debug
 * controller. Otherwise a login type stored in PlayerPrefs wins; without one, Android shows a
 * selector screen and answers asynchronously, while other platforms fall back to a default for the
 * runtime platform. The callback can therefore fire either inside Resolve or later from the
 * selector.
 */
using UnityEngine;
using Our;
using Our.UI;

namespace Our
{
	public class SocialPlatformResolver
	{
		//consts
		private const string TAG = "SocialPlatformResolver: ";
		
		public delegate void FinishedDelegate( ISocialPlatform platfrom, bool fromStorge );
		private FinishedDelegate OnFinished;
		
		private ISocialPlatform _SocialPlatfrom;
		
		public const string _LastLoginTypeSaveString = "LastSocialServiceLoginType";
		
		public SocialPlatformResolver( FinishedDelegate onFinishedDelegate )
		{
			OnFinished = onFinishedDelegate;
		}
		
		//set forceDebugController (eg. to true) to always use Debug controller (for debug purpose)
		public void Resolve( bool forceDebugController = false )
		{
			//debug?
			if(forceDebugController)
			{
				//finish
				OnFinished( SocialController.Get().GetDebug() , false );
				
				return ;
			}
		
			//reset social media
			_SocialPlatfrom = null;
		
			//resolve social platfrom
			SocialServiceType type;
			// The callback receives !nothingStored as fromStorge.
			bool nothingStored = !ReadLastUsedSocialPlatformType( out type );
			
			//chose platform
			if(nothingStored)
			{
				//ask user once to chose a platfrom on android,
				//if the selector is visible, we wait for it
				if(SocialPlatformSelectorGui.Show( OnSocialPlatformSelected ))
				{
					// The answer comes later through OnSocialPlatformSelected, so nothing is
					// reported here.
					return ;
				}

				//else take default - platform was already selected
				_SocialPlatfrom = GetDefaultSocialPlatfromForRuntimePlatfrom();
			}
			else //from storage
			{
				_SocialPlatfrom = GetSocialPlatformFromType( type );
			}
			
			//finish
			OnFinished( _SocialPlatfrom, !nothingStored );
		}
		
		private void OnSocialPlatformSelected( ISocialPlatform platfrom )
		{
			//set social platform
			_SocialPlatfrom = platfrom;
				
			//if none was selected, take default
			if(_SocialPlatfrom == null)
			{
				// A null choice, such as an unmapped selector option, falls back to the runtime
				// default, which is itself null on platforms other than Android, iPhone and
				// Windows.
				_SocialPlatfrom = GetDefaultSocialPlatfromForRuntimePlatfrom();
			}
		
			//finished
			OnFinished( _SocialPlatfrom, false );
		}
		
		private bool ReadLastUsedSocialPlatformType( out SocialServiceType type )
		{
			// -1 marks nothing stored. Any non-negative value counts as stored, even one that maps
			// to None, in which case the callback gets null with fromStorge true.
			int value = PlayerPrefs.GetInt( _LastLoginTypeSaveString, -1 );
			
			if(value >= 0)
			{
				type = (SocialServiceType) value;
				return true;
			}
			
			type = SocialServiceType.None;
			return false;
		}
		
		private ISocialPlatform GetDefaultSocialPlatfromForRuntimePlatfrom()
		{
			// Windows editor and player both map to the debug controller; every other unlisted
			// runtime platform gets null.
			switch(Application.platform)
			{
				case RuntimePlatform.Android:
					return SocialController.Get().GetGPGS();
				
				case RuntimePlatform.IPhonePlayer:
					return SocialController.Get().GetGameCenter();
				
				case RuntimePlatform.WindowsEditor:	
				case RuntimePlatform.WindowsPlayer:
					return SocialController.Get().GetDebug();
			}
			
			return null;
		}
		
		private ISocialPlatform GetSocialPlatformFromType( SocialServiceType type )
		{
			switch(type)
			{
				case SocialServiceType.GPGS:
					return SocialController.Get().GetGPGS();
					
				case SocialServiceType.AndroidEmailAuth:
					return SocialController.Get().GetAndroidEmailAuth();
				
				case SocialServiceType.GameCenter:
					return SocialController.Get().GetGameCenter();
				
				case SocialServiceType.Facebook:
					return SocialController.Get().GetFacebook();
				
				case SocialServiceType.Debug:
					return SocialController.Get().GetDebug();
					
				case SocialServiceType.None:
					return null;
					
				// Unknown stored values log an error and yield null.
				default:
					Debug.LogError("Social platform could not be resolved from type: " + type.ToString());
					break;
			}
			
			return null;
		}
		
		//implementation for android "login"/"select account" selection at first login
		private class SocialPlatformSelectorGui
		{
			public delegate void OnSelectedDelegate( ISocialPlatform platfrom );
			
			/// <summary>
			/// Static, so only one selector can be pending across all resolver instances; Show
			/// refuses a second request and a null callback.
			/// </summary>
			private static bool _IsShowing = false;
			
			private static OnSelectedDelegate _Callback;
			
			public static bool Show( OnSelectedDelegate callback )
			{
				//already showing?
				if(_IsShowing || callback == null)
				{
					return false;
				}
				
				//only android
				if(Application.platform == RuntimePlatform.Android)
				{
					//set callback
					_Callback = callback;

					//begin showing
					_IsShowing = true;

					// Only the Google and GooglePlus options are offered here.
					SocialSelectorScreen.Get().OpenScreen(OnSelectedInternal, SocialSelectorScreen.SupportedSocialPlatforms.Google, SocialSelectorScreen.SupportedSocialPlatforms.GooglePlus);
						
					//successful shown
					return true;
				}
				
				return false;
			}
			
			//redirect
			private static void OnSelectedInternal( SocialSelectorScreen.SupportedSocialPlatforms platform )
			{
				//finish showing
				_IsShowing = false;
				
				//search
				ISocialPlatform network = null;
				
				// Options other than the four mapped ones leave network null.
				switch(platform)
				{
					case SocialSelectorScreen.SupportedSocialPlatforms.Google:
						network = SocialController.Get().GetAndroidEmailAuth();
						break;
				
					case SocialSelectorScreen.SupportedSocialPlatforms.GooglePlus:
						network = SocialController.Get().GetGPGS();
						break;
					
					case SocialSelectorScreen.SupportedSocialPlatforms.GameCenter:
						network = SocialController.Get().GetGameCenter();
						break;
				
					case SocialSelectorScreen.SupportedSocialPlatforms.Facebook:
						network = SocialController.Get().GetFacebook();
						break;
				}
				
				//finish
				_Callback( network );
				
				// Dropped after the call so a finished selection keeps no reference to its
				// resolver.
				_Callback = null;
			}
		}
	}
}
