/*
 * Shows a full-screen splash with Unity's immediate-mode GUI and, in the background, loads build
 * scene 1 and preloads game data, then activates the scene once both are ready. OnGUI drives the
 * whole sequence: on its second call it runs LoadGameData, which starts the scene load. On
 * Android, if the scene load cannot start, it subscribes to the OBB download controller and
 * fetches OBBs; OnObbDataReady then retries every 0.5 s until the load starts. While _DataReady is
 * false the screen shows _ErrorStatusMessage. Once it is true, a progress bar weights data preload
 * and scene load equally.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Our.Game;
using Our.UI;

namespace Our
{
	public class GameLoader : MonoBehaviour
	{
		/// <summary>
		/// Status text shown while data is not ready. OnObbDataReady switches it to the failure or
		/// success text.
		/// </summary>
		private                 string          _ErrorStatusMessage = "DOWNLOADING GAME DATA";
		private const           bool            _DebugLoading = false;

		[SerializeField]
		protected               Texture         _SplashBackground;

		[SerializeField]
		protected               Texture         _ProgressTexture;

		[SerializeField]
		protected               GUIStyle        _TextStyle;

		private                 AsyncOperation  _FirstLevelLoadOperation;
		private                 ResourceRequest _DataResources;
		private                 bool            _LoadingGameData;
		private                 bool            _DataReady;
		private                 long            _GuiFrames;

		private void Awake()
		{
			// Runs before any loading so a quality drop is already in place when the scene is
			// loaded.
			UpdateGraphicsSettings();
		}

		private void UpdateGraphicsSettings()
		{
			// Quality is adjusted only on Android; every other platform keeps its configured
			// level.
			if( Application.platform != RuntimePlatform.Android )
			{
				return;
			}

			string _DeviceString = SystemInfo.graphicsDeviceVersion;

			// Matches graphics device strings that name an OpenGL ES 2.x driver. Passing true to
			// DecreaseLevel also applies the expensive changes such as anti-aliasing.
			if( _DeviceString.Contains( "ES" ) && _DeviceString.Contains( "2." ) )
			{
				// Decrease quality to support weak devices
				QualitySettings.DecreaseLevel( true );
			}
		}


		private void LoadGameData()
		{
			// Guards against starting the load twice, so only the first call has any effect.
			if( _LoadingGameData )
			{
				return;
			}

			_LoadingGameData = true;

			_DataReady = LoadFirstScene();

			// Only Android falls back to OBB fetching. Elsewhere a failed start leaves the status
			// message on screen.
			if( ( !_DataReady ) && ( Application.platform == RuntimePlatform.Android ) )
			{
				OBBDownloadController.Get()._OnDataReady += OnObbDataReady;
				OBBDownloadController.Get().FetchOBBs();
			}
		}

		private void OnObbDataReady()
		{
			_DataReady = true;

			// _DataReady is set before trying, so the progress branch of OnGUI is taken as soon as
			// the load starts.
			if( !LoadFirstScene() )
			{
				_DataReady = false;

				OBBDownloadController.Get().FetchOBBs();
				_ErrorStatusMessage = "GAME DATA DOWNLOAD FAILED";
				// Invoke looks the method up by name, so renaming OnObbDataReady silently stops
				// the retries. Each failed retry also calls FetchOBBs again.
				Invoke( "OnObbDataReady", 0.5f );
			}
			else
			{
			    _ErrorStatusMessage = "GAME DATA DOWNLOAD SUCCEEDED";
			}
		}

		private bool PreloadDataAsync()
		{
			// Requests the GameDataBase asset at that Resources path asynchronously. A null
			// request makes the method return false; otherwise the request's priority is raised to
			// 10.
			_DataResources = Resources.LoadAsync< GameDataBase >( "GameData/game_data" );

			if( _DataResources == null )
			{
				return false;
			}

			_DataResources.priority = 10;

			return true;
		}

		private bool LoadFirstScene()
		{
			// Once an operation exists, later calls return true without starting a second load.
			if ( _FirstLevelLoadOperation == null )
			{
				// Asynchronous load scene
				_FirstLevelLoadOperation = SceneManager.LoadSceneAsync( 1 );

				if( _FirstLevelLoadOperation == null )
				{
					return false;
				}
				
				// Don't let the Scene activate until you allow it to
				_FirstLevelLoadOperation.allowSceneActivation = false;
				
				// preload data resources
				GameDataBase.PreloadData();

				return true;
			}
			else
			{
			    return true;
			}
		}

		void DrawProgressBar( Rect position, float percentage )
		{
		    // Converts 0–100 into 0–1. For example, 50 becomes 0.5, which halves the inner bar's
		    // width and its texture-coordinate width (20 × 0.5 = 10), so the pattern keeps its
		    // density instead of stretching.
		    float _Percentage = percentage * 0.01f;
			GUI.color = Color.black;
			GUI.DrawTextureWithTexCoords( position, _ProgressTexture, new Rect( 0, 0, 20, 1 ) );

			// Inset is 10% of the height on every side. A bar 40 px high gets a 4 px black frame
			// around a 32 px fill.
			float border = position.height * 0.1f;

			position.xMin += border;
			position.width -= border * 2;
			position.yMin += border;
			position.height -= border * 2;
			position.width *= _Percentage;

			GUI.color = Color.white;
			GUI.DrawTextureWithTexCoords( position, _ProgressTexture, new Rect( 0, 0, 20 * _Percentage, 1 ) );
		}
		
		private void OnGUI()
		{
		    // Rect spans 35%–65% of the screen width, centring it horizontally, and starts at 80%
		    // of the height.
		    var _Rect = new Rect( Screen.width * 0.35f, Screen.height * 0.8f, Screen.width * 0.3f, Screen.height * 0.07f );
			// Font size scales with screen height against a 1024 px reference. On a 768 px screen
			// it is 40 × 0.75 = 30.
			_TextStyle.fontSize = (int)( 40 * (Screen.height / 1024f) );
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), _SplashBackground, ScaleMode.ScaleAndCrop );

			if( _DataReady )
			{
				if( _FirstLevelLoadOperation != null )
				{
					float _Progress = 0;

					float _DataProgress = GameDataBase.GetPreloadProgress();
					// Each load counts for half. Unity reports scene progress of at most 0.9 while
					// activation is held, so data at 1.0 and scene at 0.9 give 95; the branch
					// below then forces 100.
					_Progress = ( _DataProgress * 0.5f + _FirstLevelLoadOperation.progress * 0.5f ) * 100;

					// Activation needs both the data preload done and the scene loaded to its 0.9
					// hold point.
					if ( GameDataBase.IsPreloadDone() && ( _FirstLevelLoadOperation.progress >= 0.9f ) )
					{
						_FirstLevelLoadOperation.allowSceneActivation = true;
						_Progress = 100f;
					}

					GUI.Label( _Rect, "LOADING GAME", _TextStyle );
					// Moves the rect down by one label height, then shrinks it to a tenth, so the
					// bar sits as a thin strip under "LOADING GAME".
					_Rect.center = new Vector2( _Rect.center.x, _Rect.center.y + _Rect.height );
					_Rect.height *= 0.1f;
					DrawProgressBar( _Rect, _Progress );
				}
			}
			else
			{
				GUI.Label( _Rect, _ErrorStatusMessage, _TextStyle );
			}

			++_GuiFrames;

			// Loading starts on the second GUI pass, so the splash has been drawn at least once
			// before the load work begins.
			if ( _GuiFrames == 2 )
			{
				LoadGameData();
			}
		}
	}
}
