using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Base of the game data asset. The asset lives at Resources "GameData/game_data"; the loader
	/// scene preloads it, and the loaded asset registers itself as the shared instance when it is
	/// enabled. Its serialized fields hold the data handlers.
	/// </summary>
	public class GameDataBase : ScriptableObject
	{
		#region Constants
		private const string TAG = "GameDataBase: ";

		public const string _GameDataResourcePath = "GameData/game_data";
		#endregion

		#region Static data
		private static GameDataBase _Instance;
		private static ResourceRequest _PreloadRequest;
		#endregion

		#region Singleton & preload
		/// <summary>
		/// Returns the loaded asset. When nothing preloaded it (a scene started on its own), the
		/// asset is loaded at once.
		/// </summary>
		public static GameDataBase Get()
		{
			if( _Instance == null )
			{
				if( IsPreloadDone() == false )
				{
					SetInstance( Resources.Load<GameDataBase>( _GameDataResourcePath ) );
				}
			}

			return _Instance;
		}

		/// <summary>
		/// Starts loading the asset in the background; a second call while it loads, or once it is
		/// loaded, does nothing.
		/// </summary>
		public static void PreloadData()
		{
			if( _Instance != null || _PreloadRequest != null )
			{
				return;
			}

			_PreloadRequest = Resources.LoadAsync<GameDataBase>( _GameDataResourcePath );
		}

		/// <summary>
		/// 0 to 1; 1 once the asset is there, 0 before the preload starts.
		/// </summary>
		public static float GetPreloadProgress()
		{
			if( _Instance != null )
			{
				return 1f;
			}

			return _PreloadRequest != null ? _PreloadRequest.progress : 0f;
		}

		public static bool IsPreloadDone()
		{
			if( _Instance == null && _PreloadRequest != null && _PreloadRequest.isDone )
			{
				SetInstance( _PreloadRequest.asset as GameDataBase );
				_PreloadRequest = null;
			}

			return _Instance != null;
		}

		private static void SetInstance( GameDataBase gameData )
		{
			if( gameData == null )
			{
				Debug.LogError( TAG + "Game data asset '" + _GameDataResourcePath + "' could not be loaded!" );
				return;
			}

			_Instance = gameData;
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// Runs when the asset is loaded: the newest loaded asset becomes the shared instance.
		/// </summary>
		protected virtual void OnEnable()
		{
			_Instance = this;
		}

		protected virtual void OnDisable()
		{
			if( _Instance == this )
			{
				_Instance = null;
			}
		}

		/// <summary>
		/// Called by the application when it wakes.
		/// </summary>
		public virtual void OnAppAwake()
		{
		}
		#endregion

		#region Fields
		/// <summary>
		/// The values of the serialized fields of type T in declaration order (null ones included),
		/// so callers can walk the handlers in the order the asset holds them.
		/// </summary>
		public List<T> GetFields<T>() where T : class
		{
			var result = new List<T>();

			var fields = GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
			for( int i = 0; i < fields.Length; ++i )
			{
				FieldInfo field = fields[i];
				if( typeof( T ).IsAssignableFrom( field.FieldType ) == false )
				{
					continue;
				}

				if( field.IsPublic || field.IsDefined( typeof( SerializeField ), true ) )
				{
					result.Add( field.GetValue( this ) as T );
				}
			}

			return result;
		}
		#endregion
	}
}
