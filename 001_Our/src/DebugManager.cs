/*
 * Exposes the inspector's cooldown switch through one static instance that is kept alive across
 * scene loads.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Switches for testing the game, set in the inspector.
	/// </summary>
	public class DebugManager : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "DebugManager: ";

		private static DebugManager _Instance;
		#endregion


		#region Inspector
		[Tooltip("Uncheck to let units and abilities be used again at once, without their cooldowns.")]
		[SerializeField] private bool _CooldownsEnabled = true;
		#endregion


		#region Getters
		public static DebugManager Get()
		{
			return _Instance;
		}
		#endregion


		#region Properties
		public bool CooldownsEnabled
		{
			get { return _CooldownsEnabled; }
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			// The first instance wins; a later one is destroyed at once, so Get() keeps returning
			// the first.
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


		protected void OnDestroy()
		{
			// Only the registered instance clears the field, so destroying a duplicate does not
			// reset Get() to null.
			if (_Instance == this)
				_Instance = null;
		}
		#endregion
	}
}
