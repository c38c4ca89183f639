/*
 * Draws a long list of equal-height rows in an IMGUI scroll view, laying out only the rows
 * scrolled into view. BeginGUI reserves one placeholder rect tall enough for every item and
 * derives the first and last visible index from the scroll position. The caller then calls
 * DrawItem per index, and EndGUI closes the scroll view and measures the visible area to size the
 * next pass's window. Row height comes from the label style, the line count and the vertical
 * content offset, and clicking an unselected row selects it.
 */
using UnityEngine;

namespace Our
{
	[System.Serializable]
	public class FixedHeightItemListIMGUI
	{
		private const string TAG = "FixedHeightItemListIMGUI: ";
		
		[SerializeField]
		private Vector2 _ScrollPos = Vector2.zero;
		
		private IntRange _VisibleItemsIndexRange;
		
		protected GUIStyle _EvenBackgroundStyle;
		protected GUIStyle _OddBackgroundStyle;
		protected GUIStyle _LabelStyle;
		private GUIStyle _PlaceholderGuiStyle;
		
		private int _LineCount = 1;
		
		private float _ItemHeight;
		
		private Rect _CurrentVisibleRect;
		private Rect _ItemsRect;
		
		private int _MaxVisibleItems;
		
		private Vector2 _ContentOffset = Vector2.zero;

		private GUIContent _LabelContent = new GUIContent();

		public bool ChangedSize { get; private set; }
		public IntRange VisibleItemsIndexRange
		{
			get { return _VisibleItemsIndexRange; }
		}
		
		public int SelectedItemIndex { get; private set; }
		
		public void Initialize(GUIStyle labelStyle, int itemLineCount)
		{
			_PlaceholderGuiStyle = new GUIStyle("label");
			
			_EvenBackgroundStyle = new GUIStyle("CN EntryBackEven");
			_OddBackgroundStyle = new GUIStyle("CN EntryBackOdd");
			_LabelStyle = labelStyle;
			// Setting this makes the next measured rect in EndGUI recompute _MaxVisibleItems.
			ChangedSize = true;
			_VisibleItemsIndexRange = new IntRange();
			// -1 means nothing is selected, so IsItemSelected is false for every real index.
			SelectedItemIndex = -1;
			_CurrentVisibleRect = new Rect();
			_ItemsRect = new Rect();
			
			SetItemLineCount(itemLineCount);
			SetContentOffset(Vector2.zero);
		}

		public void Initialize(GUIStyle labelStyle)
		{
			Initialize(labelStyle, 1);
		}
		public void Initialize()
		{
			// After building the player, somehow the GUIStyle becomes named as Empty, so to make this
			// one build-proof, we call the default style that works, "Console" that needs to be used as
			// a parameter in the overloaded function.
			Initialize(new GUIStyle("CN Message"));
		}
		
		public void ResetGUI()
		{
			_ScrollPos = Vector2.zero;
			SelectedItemIndex = -1;
			_CurrentVisibleRect = new Rect();
			_ItemsRect = new Rect();
			ChangedSize = true;
		}
		
		public void SetItemLineCount(int lineCount)
		{
			_LineCount = lineCount;
			UpdateItemHeight();
		}
		
		public void SetContentOffset(Vector2 contentOffset)
		{
			_ContentOffset = contentOffset;
			UpdateItemHeight();
		}
		
		public void SetContentOffset(float horizontal, float vertical)
		{
			SetContentOffset(new Vector2(horizontal, vertical));
		}

		public void SetContentOffset(float offset)
		{
			SetContentOffset(offset, offset);
		}

		/// <summary>
		/// The height is measured with empty content, giving one line of the label style; e.g. line
		/// height 16, two lines and vertical offset 2 gives 16*2+2*2 = 36.
		/// </summary>
		private void UpdateItemHeight()
		{
			// Include top and bottom border offset:
			_ItemHeight = _LabelStyle.CalcHeight(GUIContent.none, 10.0f) * _LineCount
				+ _ContentOffset.y * 2;
			
			ChangedSize = true;
		}

		/// <summary>
		/// Example: scroll y 90 and item height 36 give lower 2, and with _MaxVisibleItems 5 and
		/// 100 items the range is 2 to 6; the Min clamps the top index near the end of the list.
		/// </summary>
		public void BeginGUI(int itemCount)
		{
			_ScrollPos = GUILayout.BeginScrollView(_ScrollPos);
			{
				_PlaceholderGuiStyle.fixedHeight = itemCount * _ItemHeight;
				_ItemsRect = GUILayoutUtility.GetRect(GUIContent.none, _PlaceholderGuiStyle);
				
				int lower = (int)(_ScrollPos.y / _ItemHeight);
				_VisibleItemsIndexRange._MinValue = lower;
				_VisibleItemsIndexRange._MaxValue = Mathf.Min(lower + _MaxVisibleItems - 1, itemCount - 1);
			}
		}
		
		public void EndGUI()
		{
			GUILayout.EndScrollView();
			
			// A pending flag from a size or style change stays set until a real rect takes it
			// into prevChangedSize.
			Rect lastRect = GUILayoutUtility.GetLastRect();
			// Rects of 1 pixel or less are skipped, so only a real measurement replaces the stored
			// visible rect.
			if (lastRect.width > 1 && lastRect.height > 1)
			{
				bool prevChangedSize = ChangedSize;
				ChangedSize = _CurrentVisibleRect != lastRect;
				_CurrentVisibleRect = lastRect;
				if (ChangedSize || prevChangedSize)
				{
					// Example: a visible height of 100 with item height 36 gives 2 + 1 = 3 rows.
					_MaxVisibleItems = (int)(_CurrentVisibleRect.height / _ItemHeight) + 1;
				}
			}
		}
		
		public bool IsItemSelected(int itemIndex)
		{
			return itemIndex == SelectedItemIndex;
		}
		
		public Rect DrawItem(int itemIndex, GUIContent label)
		{
			Rect lineRect;

			if (_VisibleItemsIndexRange.IsIn(itemIndex))
			{
				bool selected = IsItemSelected(itemIndex);
				
				// Each row is placed by index inside the placeholder rect, so rows outside the
				// range need no layout calls.
				lineRect = _ItemsRect;
				lineRect.y += itemIndex * _ItemHeight;
				lineRect.height = _ItemHeight;
				
				bool buttonUsed = GUI.Toggle(lineRect, selected, GUIContent.none, GetBackgroundStyle(itemIndex));
				
				lineRect.x += _ContentOffset.x;
				lineRect.width -= _ContentOffset.x * 2;
				lineRect.y += _ContentOffset.y;
				lineRect.height -= _ContentOffset.y * 2;
				
				// The label is a second toggle in the inset rect so the label style can show the
				// selected state.
				GUI.Toggle(lineRect, selected, label, _LabelStyle);

				// Only a click on an unselected row counts; clicking the selected row keeps it
				// selected.
				if (buttonUsed && !selected)
				{
					SelectedItemIndex = itemIndex;
				}
			}
			else
			{
				// Rows outside the visible range draw nothing and return an empty rect.
				lineRect = new Rect();
			}
			
			return lineRect;
		}

		public Rect DrawItem(int itemIndex, string label, string tooltip)
		{
			// The shared GUIContent is overwritten by the next call, so the caller should not keep
			// it.
			_LabelContent.text = label;
			_LabelContent.tooltip = tooltip;
			
			return DrawItem(itemIndex, _LabelContent);
		}
		
		public Rect DrawItem(int itemIndex, string label)
		{
			return DrawItem(itemIndex, label, string.Empty);
		}
		
		private GUIStyle GetBackgroundStyle(int itemIndex)
		{
			// Parity of the absolute index keeps the stripes fixed to items while scrolling.
			return (itemIndex % 2) == 0 ? (_EvenBackgroundStyle) : (_OddBackgroundStyle);
		}
	}
}
