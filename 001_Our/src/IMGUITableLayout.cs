/*
 * Lays out and draws an immediate-mode GUI grid that keeps a width for each column and a height
 * for each row, and gives the first row and first column a header style. Every change to sizes,
 * padding, margin or counts goes through UpdateSize. UpdateSize keeps the position lists the same
 * length as the size lists and recomputes the total PixelWidth and PixelHeight. OnGUI reserves
 * that area from GUILayout, turns the sizes into absolute cell origins, and paints a background
 * for each cell. GetCellRect reads those origins, so callers use it to place cell contents only
 * after OnGUI has run in the same GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	public class IMGUITableLayout
	{
		private const string TAG = "IMGUITableLayout: ";
		
		private const int _HorizontalPositionFix = 1;
		/// <summary>
		/// Neighbouring cells are pulled one pixel closer for each column and row so that their
		/// backgrounds share a border line. The same value is the default padding.
		/// </summary>
		private const int _CellBorderOffset = 1;
		/// <summary>
		/// Multiplies the current GUI.backgroundColor alpha while cell backgrounds are drawn, so
		/// 0.5 halves it.
		/// </summary>
		private const float _BackgroundColorAlpha = 0.5f;
		
		private Rect _MainRect;
		
		private GUIStyle _StandardCellStyle;
		private GUIStyle _HeaderCellStyle;
		
		public IMGUITableLayout()
			: this(CellSize._Default, Padding._Default, Margin._Default) { ; }
		public IMGUITableLayout(CellSize defaultCellSize)
			: this(defaultCellSize, Padding._Default, Margin._Default) { ; }
		public IMGUITableLayout(int defaultCellWidth, int defaultCellHeight)
			: this(new CellSize(defaultCellWidth, defaultCellHeight), Padding._Default, Margin._Default) { ; }
		
		public IMGUITableLayout(CellSize defaultCellSize, Padding cellPadding)
			: this(defaultCellSize, cellPadding, Margin._Default) { ; }
		public IMGUITableLayout(int defaultCellWidth, int defaultCellHeight, Padding cellPadding)
			: this(new CellSize(defaultCellWidth, defaultCellHeight), cellPadding, Margin._Default) { ; }
		
		public IMGUITableLayout(CellSize defaultCellSize, Margin tableMargin)
			: this(defaultCellSize, Padding._Default, tableMargin) { ; }
		public IMGUITableLayout(int defaultCellWidth, int defaultCellHeight, Margin tableMargin)
			: this(new CellSize(defaultCellWidth, defaultCellHeight), Padding._Default, tableMargin) { ; }
		
		public IMGUITableLayout(int defaultCellWidth, int defaultCellHeight, Padding cellPadding, Margin tableMargin)
			: this(new CellSize(defaultCellWidth, defaultCellHeight), cellPadding, tableMargin) { ; }

		/// <summary>
		/// All shorter constructors chain here. The field initializers already hold the defaults,
		/// so assigning DefaultCellSize through its setter may skip UpdateSize when the value is
		/// unchanged. The explicit UpdateSize call below is what sets the sizes on construction.
		/// With the defaults and no columns or rows yet, PixelWidth is 1 + 1 + 10 + 10 = 22 and
		/// PixelHeight is 1.
		/// </summary>
		public IMGUITableLayout(CellSize defaultCellSize, Padding cellPadding, Margin tableMargin)
		{
			DefaultCellSize = defaultCellSize;
			
			_CellPadding = cellPadding;
			_TableMargin = tableMargin;
			
			UpdateSize();
		}
		
		private CellSize _DefaultCellSize = CellSize._Default;
		private Padding _CellPadding = Padding._Default;
		private Margin _TableMargin = Margin._Default;
		
		/// <summary>
		/// Number of leading columns and rows drawn with the header style. With 1 and 1, every cell
		/// in column 0 or row 0 is a header.
		/// </summary>
		private int _ColumnHeaders = 1;
		private int _RowHeaders = 1;
		
		
		private List<int> _ColumnSizes = new List<int>();
		private List<int> _RowSizes = new List<int>();
		
		/// <summary>
		/// Absolute origins of each cell's content area, refilled on every OnGUI. UpdateSize only
		/// resizes these lists to match the size lists.
		/// </summary>
		private List<float> _ColumnPositions = new List<float>();
		private List<float> _RowPositions = new List<float>();
		
		public int PixelWidth { get; private set; }
		public int PixelHeight { get; private set; }


		/// <summary>
		/// Only columns and rows added later take the new default. Existing entries in the size
		/// lists keep their values, so the recomputed PixelWidth and PixelHeight stay the same
		/// until the counts change.
		/// </summary>
		public CellSize DefaultCellSize
		{
			get { return _DefaultCellSize; }
			set
			{
				if(!_DefaultCellSize.Equals(value))
				{
					_DefaultCellSize = value;
					
					UpdateSize();
				}
			}
		}
		
		public Padding CellPadding
		{
			get { return _CellPadding; }
			set
			{
				if(!CellPadding.Equals(value))
				{
					_CellPadding = value;
					
					UpdateSize();
				}
			}
		}

		public Margin TableMargin
		{
			get { return _TableMargin; }
			set
			{
				if(!TableMargin.Equals(value))
				{
					_TableMargin = value;
					
					UpdateSize();
				}
			}
		}

		/// <summary>
		/// Grows the table when column is past the end. On a 2-column table, SetColumnSize(4, 80)
		/// first adds columns 2, 3 and 4 at the default width, then sets column 4 to 80. A negative
		/// index fails on the list indexer.
		/// </summary>
		public void SetColumnSize(int column, int size)
		{
			if(GetColumnCount() <= column)
			{
				SetColumnCount(column + 1);
			}
		
			_ColumnSizes[column] = size;
			
			UpdateSize();
		}

		public void SetRowSize(int row, int size)
		{
			if(GetRowCount() <= row)
			{
				SetRowCount(row + 1);
			}
		
			_RowSizes[row] = size;
			
			UpdateSize();
		}
		
		public struct CellSize
		{
			public int _Width;
			public int _Height;
			
			public CellSize(int width, int height)
			{
				this._Width = width;
				this._Height = height;
			}

			public static readonly CellSize _Default = new CellSize(150, 18);
			
			public bool Equals(CellSize other)
			{
				return _Width == other._Width && _Height == other._Height;
			}
		}

		public struct Margin
		{
			public int _Left;
			public int _Right;
			public int _Top;
			public int _Bottom;

			public static readonly Margin _Default = new Margin() { _Left = 10, 
																	_Right = 10, 
																	_Top = 0,
																	_Bottom = 0 };
			
			public bool Equals(Margin other)
			{
				return _Left == other._Left && _Right == other._Right && 
					   _Top == other._Top && _Bottom == other._Bottom;
			}
		}
		
		public struct Padding
		{
			public int _Horizontal;
			public int _Vertical;
			
			public static readonly Padding _Default = new Padding() { _Horizontal = _CellBorderOffset, _Vertical = _CellBorderOffset };
			
			public bool Equals(Padding other)
			{
				return _Horizontal == other._Horizontal && _Vertical == other._Vertical;
			}
		}
		
		
		public int GetColumnCount()
		{
			return _ColumnSizes.Count;
		}
		/// <summary>
		/// Resizes through SetSize, passing the default width for entries it adds. An unchanged
		/// count returns without recomputing.
		/// </summary>
		public void SetColumnCount(int columnCount)
		{
			if(columnCount != GetColumnCount())
			{
				_ColumnSizes.SetSize(columnCount, DefaultCellSize._Width);
				UpdateSize();
			}
		}
		
		public void AddColumns(int delta)
		{
			SetColumnCount(GetColumnCount() + delta);
		}
		
		public int GetRowCount()
		{
			return _RowSizes.Count;
		}
		public void SetRowCount(int rowCount)
		{
			if(rowCount != GetRowCount())
			{
				_RowSizes.SetSize(rowCount, DefaultCellSize._Height);
				UpdateSize();
			}
		}
		
		public void AddRows(int delta)
		{
			SetRowCount(GetRowCount() + delta);
		}

		/// <summary>
		/// Styles are created on the first call because GUIStyle construction by skin name reads
		/// the active GUI skin, which is available inside OnGUI. _StandardCellStyle alone serves as
		/// the flag for both styles.
		/// </summary>
		public void OnGUI()
		{	
			if(_StandardCellStyle == null)
			{
				_HeaderCellStyle = new GUIStyle("GroupBox");
				_StandardCellStyle = new GUIStyle("grey_border");
			}
		
			// Reserves PixelWidth by PixelHeight in the current GUILayout flow. The position of
			// this rect anchors every cell origin computed below.
			_MainRect = GUILayoutUtility.GetRect(PixelWidth, PixelHeight);
			
			{
				Vector2 mainRectPosition = _MainRect.position;
				float position = mainRectPosition.x + _CellBorderOffset + TableMargin._Left;
				for(int column = 0; column < GetColumnCount(); ++column)
				{	
					// Example with the defaults and the rect at x = 0: position starts at 0 + 1 +
					// 10 = 11 and column 0's content begins at 12. Position then advances by 150 +
					// 2 - 1 = 151 to 162, so column 1's content begins at 163.
					_ColumnPositions[column] = position + CellPadding._Horizontal;
					
					position += _ColumnSizes[column] + CellPadding._Horizontal * 2 - _CellBorderOffset;
				}
			}
			
			{
				// Unlike the horizontal start, no _CellBorderOffset is added here, so with the
				// default margins row 0's content begins one padding below the rect's top.
				float position = _MainRect.position.y + TableMargin._Top;
			
				for(int row = 0; row < GetRowCount(); ++row)
				{
					_RowPositions[row] = position + CellPadding._Vertical;
					
					position += _RowSizes[row] + CellPadding._Vertical * 2 - _CellBorderOffset; // -1 : to avoid. +-+-+-+
				}
			}

			Color originalBackgroundColor = GUI.backgroundColor;
			
			Color newBackgroundColor = originalBackgroundColor;
			newBackgroundColor.a *= _BackgroundColorAlpha;
			GUI.backgroundColor = newBackgroundColor;

			for(int column = 0; column < GetColumnCount(); ++column)
			{
				for(int row = 0; row < GetRowCount(); ++row)
				{
					// The drawn background is the content rect grown by the padding on every side.
					// With the numbers above, column 0 spans 11 to 163 and column 1 starts at 162,
					// so neighbours overlap by one pixel.
					Rect newRect = GetCellRect(column, row);
					
					newRect.x -= CellPadding._Horizontal;
					newRect.y -= CellPadding._Vertical;
					
					newRect.width += CellPadding._Horizontal * 2;
					newRect.height += CellPadding._Vertical * 2;

					GUIStyle cellStyle = GetCellStyle(column, row);
					
					GUI.Label(newRect, GUIContent.none, cellStyle);
				}
			}
			
			// Restoring the colour after the loop keeps the halved alpha from tinting GUI drawn
			// after the table.
			GUI.backgroundColor = originalBackgroundColor;
		}
		
		/// <summary>
		/// The positions come from the latest OnGUI, so this result is only meaningful after it has
		/// run. Indices outside the current counts throw.
		/// </summary>
		public Rect GetCellRect(int column, int row)
		{
			return new Rect(_ColumnPositions[column], _RowPositions[row], _ColumnSizes[column], _RowSizes[row]);
		}
		
		private bool IsHeader(int column, int row)
		{
			return column < _ColumnHeaders || row < _RowHeaders;
		}
		
		private GUIStyle GetCellStyle(int column, int row)
		{	
			if(IsHeader(column, row))
				return _HeaderCellStyle;
		
			return _StandardCellStyle;
		}
		
		/// <summary>
		/// The totals follow the same walk as OnGUI: each column adds its width plus two paddings
		/// minus the shared border pixel. With defaults, two 150-wide columns give 1 + 1 + 10 + 10
		/// + 151 + 151 = 324, and one 18-high row gives 1 + 0 + 0 + 19 = 20.
		/// </summary>
		private void UpdateSize()
		{
			_ColumnPositions.SetSize(GetColumnCount());
			
			_RowPositions.SetSize(GetRowCount());
				
			PixelWidth = _HorizontalPositionFix + _CellBorderOffset + TableMargin._Left + TableMargin._Right;
			PixelHeight = _CellBorderOffset + TableMargin._Top + TableMargin._Bottom;
			
			for(int column = 0; column < _ColumnSizes.Count; ++column)
			{
				PixelWidth += _ColumnSizes[column] + CellPadding._Horizontal * 2 - _CellBorderOffset;
			}
			
			for(int row = 0; row < _RowSizes.Count; ++row)
			{
				PixelHeight += _RowSizes[row] + CellPadding._Vertical * 2 - _CellBorderOffset;
			}
		}
	}
}
