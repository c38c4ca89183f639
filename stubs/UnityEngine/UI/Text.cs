// Stand-in for the Unity engine's UnityEngine.UI.Text: holds the string and its font settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] bool m_RichText = true;
		[SerializeField] TextAnchor m_Alignment;
		[SerializeField] HorizontalWrapMode m_HorizontalOverflow;
		[SerializeField] VerticalWrapMode m_VerticalOverflow;
		[SerializeField] bool m_BestFit;
		[SerializeField] int m_MinSize = 10;
		[SerializeField] int m_MaxSize = 40;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
		public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }
		public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
		public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
		public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
	}
}
