using UnityEngine;

namespace Our
{
	/// <summary>
	/// The in-game debug menu (drawn with IMGUI), to which the game's parts add their cheats as
	/// groups of buttons. It exists only where an object carries it, so callers check Get() for null.
	/// </summary>
	public class DebugMenu : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "DebugMenu: ";

		private static DebugMenu _Instance;
		#endregion


		#region Fields
		private readonly DebugMenuGroup _RootGroup = new DebugMenuGroup("Debug");
		#endregion


		#region Getters
		public static DebugMenu Get()
		{
			return _Instance;
		}
		#endregion


		#region Public / Instance Methods
		public DebugMenuGroup AddGroup(string name)
		{
			return _RootGroup.AddGroup(name);
		}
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


		protected void OnDestroy()
		{
			if (_Instance == this)
				_Instance = null;
		}


		protected void OnGUI()
		{
			_RootGroup.Draw();
		}
		#endregion
	}
}
