// Stand-in for the Unity engine's UnityEngine.GUIStyle and GUIContent: hold their settings; nothing is measured but
// the fixed height.
namespace UnityEngine
{
	[System.Serializable]
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public float fixedHeight;

		public GUIStyle() { }
		public GUIStyle(string styleName) { name = styleName; }

		//! With no font to measure, the fixed height (or one line of the font size).
		public float CalcHeight(GUIContent content, float width) { return fixedHeight > 0f ? fixedHeight : (fontSize > 0 ? fontSize : 13) + 3f; }
	}

	public class GUIContent
	{
		public static GUIContent none { get { return new GUIContent(""); } }

		public string text { get; set; }
		public string tooltip { get; set; }
		public Texture image { get; set; }

		public GUIContent() : this("") { }
		public GUIContent(string text) { this.text = text; tooltip = ""; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
	}
}
