// Stand-in for the Unity engine's UnityEngine.GUILayout and GUILayoutUtility: no layout and nothing drawn; labels and
// buttons are kept and pressed as GUI's are; rects asked for are empty, scroll positions stay where they are.
namespace UnityEngine
{
	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw("", text); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Draw("", content.text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed("[button] ", text); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(float width, float height) { return new Rect(0f, 0f, width, height); }
		public static Rect GetRect(GUIContent content, GUIStyle style) { return new Rect(); }
		public static Rect GetLastRect() { return new Rect(); }
	}
}
