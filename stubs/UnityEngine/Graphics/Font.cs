// Stand-in for the Unity engine's UnityEngine.Font and the text settings enums (FontStyle, TextAnchor, wrap modes).
namespace UnityEngine
{
	public sealed class Font : Object { }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}
