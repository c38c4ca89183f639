// Stand-in for Unity's engine (UnityEngine.Input): the pointer (the mouse, as a touch simulates it), which only
// Engine.Drag moves and holds down; there is no input device.
namespace UnityEngine
{
	public static class Input
	{
		//! The object the held pointer went down on (null: the pointer is up), where and in which frame.
		internal static GameObject _Pressed;
		internal static Vector3 _PressPosition;
		internal static int _PressFrame;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetMouseButton(int button) { return button == 0 && _Pressed != null; }
		public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && _PressFrame == Time.frameCount; }
	}
}
