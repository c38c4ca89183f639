using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Holds the game-wide state between scenes: the end of the user's initialisation (raised by the
	/// start sequence once the user is signed in and the data is loaded) and the opponent chosen for a
	/// multiplayer fight.
	/// </summary>
	public class GameController : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "GameController: ";

		private static GameController _Instance;
		#endregion


		#region Fields
		//! called by the start sequence; never null, so it can be raised with no subscriber.
		public Action _OnUserInitializationFinished = delegate() {};
		#endregion


		#region Getters
		public static GameController Get()
		{
			return _Instance;
		}
		#endregion


		#region Properties
		//! the opponent of the multiplayer fight being played; null outside such a fight.
		public CloudMatchmakingPlayer CurrentMatchmakingPlayer { get; set; }
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(gameObject);
			}
		}


		#endregion
	}
}
