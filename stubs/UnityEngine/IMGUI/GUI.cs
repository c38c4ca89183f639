// Stand-in for the Unity engine's UnityEngine.GUI (immediate-mode GUI): nothing is drawn, but each OnGUI pass keeps
// what it drew (labels, buttons, toggles, windows, whose contents are drawn in the pass) under the name of the drawing
// object; a button or toggle that Engine.ClickGui named is pressed on the next pass. Colours are held.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		internal struct Item { public string Owner, Kind, Text; }

		static List<Item> _Drawing = new List<Item>();
		//! What the last pass drew, the object whose OnGUI draws now, and the text to press on the next pass.
		internal static List<Item> _Drawn = new List<Item>();
		internal static string _Owner, _Press;

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;

		public static void Label(Rect position, string text) { Draw("", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("", text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Draw("", content.text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		public static bool Button(Rect position, string text) { return Pressed("[button] ", text); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Pressed(value ? "[toggle on] " : "[toggle off] ", content.text) != value; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { Draw("[window] ", text); func(id); return clientRect; }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }

		internal static void BeginPass() { _Drawing = new List<Item>(); }
		internal static void EndPass() { _Drawn = _Drawing; _Press = null; }

		internal static void Draw(string kind, string text)
		{
			if (!string.IsNullOrEmpty(text)) _Drawing.Add(new Item { Owner = _Owner, Kind = kind, Text = text });
		}

		//! Drawn; true once, for the first button or toggle of the text to press.
		internal static bool Pressed(string kind, string text)
		{
			Draw(kind, text);
			if (_Press == null || _Press != text) return false;
			_Press = null;
			return true;
		}
	}

	public static class GUIUtility
	{
	}
}
