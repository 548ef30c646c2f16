/*
 * A skinned, owner-drawn grid that shows a list of arbitrary objects, one row per object and one
 * column per property path. Cell text comes from reflection over each column's Name or from the
 * GetCellString handler, and cells are painted by DrawCell or by the default painter. Selection,
 * scrolling and the vertical scroll bar share FSelectedIndex, FViewFrom and IgnoreScrolling.
 * Reading MaxViewCount also shows, hides and resizes the scroll bar, and GridRect depends on
 * whether that bar is visible. Mouse input drives column resizing, header sorting and row
 * selection, and keys and the wheel move the selection.
 */
namespace WindowSkin
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;
	/// <summary>
	/// Carries the state for drawing one header or cell, and is passed to the DrawCell handler or
	/// the default painter. ClipRectangle is the area to draw in.
	/// </summary>
	public class ObjectListViewDrawItemArgs : PaintEventArgs
	{
		public Color BackColor;
		public Color ForeColor;
		public Font Font;
		public object Object;
		public string Text = "";
		/// <summary>
		/// Stays -1 when the two-argument constructor is used.
		/// </summary>
		public int ColumnIndex = -1;
		public StringAlignment Alignment;
		public bool IsSelected;
		/// <summary>
		/// Only DrawColumnHeader reads this. Cell text is always shortened to fit.
		/// </summary>
		public bool TruncText = true;

		public ObjectListViewDrawItemArgs(Graphics graphics, Rectangle clipRect)
			: base(graphics, clipRect) {}

		public ObjectListViewDrawItemArgs(Graphics graphics,Rectangle clipRect,object obj,int columnIndex):this(graphics,clipRect) 
		{
			Object = obj;
			ColumnIndex = columnIndex;
		}

		public ObjectListViewDrawItemArgs(Graphics graphics,Rectangle clipRect,object obj,int columnIndex,StringAlignment align):this(graphics,clipRect, obj, columnIndex)
		{
			this.Alignment = align;
		}
	}

	[Designer(typeof(ObjectListViewDesigner))]
	[DefaultEvent("GetCellString")]
	public class ObjectListView : UserControl
	{
		/// <summary>
		/// Orders objects by the value found at PropertyName, which may be a dotted path. A pair
		/// where either value is null or not IComparable counts as equal. Descending order negates
		/// the comparison result.
		/// </summary>
		private class ColumnComparer : IComparer
		{
			public string PropertyName = "";
			public SortOrder SortOrder = System.Windows.Forms.SortOrder.Ascending;

			#region IComparer Members

			public int Compare(object x, object y)
			{
				object xVal = GetObject(x, PropertyName);
				object yVal = GetObject(y, PropertyName);
				if (xVal != null && yVal != null)
				{
					if (xVal is IComparable && yVal is IComparable)
					{
						if(SortOrder == System.Windows.Forms.SortOrder.Ascending)
							return (xVal as IComparable).CompareTo(yVal as IComparable);
						else
							return -1 * (xVal as IComparable).CompareTo(yVal as IComparable);
					}
					else
						return 0;

				}
				else
					return 0;
			}

			#endregion
		}

		/// <summary>
		/// Holds the state of a column-border drag. ColumnIndex is -1 when no drag is in progress.
		/// </summary>
		private class ColumnWidthChangingParams
		{
			public int ColumnIndex = -1;
			public Point StartMouseLocation = new Point();
			public int StartColumnWidth = -1;

			/// <summary>
			/// Applies the horizontal mouse movement to the width at drag start, never going below
			/// 1. Example: start width 80 at X=100; the mouse at X=60 gives 40, and at X=10 gives
			/// -10, which becomes 1.
			/// </summary>
			public int GetNewWidth(Point mouseLocation)
			{
				int a = mouseLocation.X - StartMouseLocation.X;
				if (a + StartColumnWidth <= 1)
					return 1;
				else 
					return a + StartColumnWidth;
			}
		}

		private SortOrder SortOrder = System.Windows.Forms.SortOrder.Ascending;

		/// <summary>
		/// Index of the column last sorted by a header click, so a second click on it reverses the
		/// order.
		/// </summary>
		private int SortedColumnIndex = -1;
		/// <summary>
		/// Header drawn pressed from mouse down until mouse up; -1 for none.
		/// </summary>
		private int DownColumnIndex = -1;
		
		private int FRowHeight = 19;
		private int FHeaderHeight = 19;
		/// <summary>
		/// Set while the scroll bar itself changes the selection, so the new value is not pushed
		/// back to the bar.
		/// </summary>
		private bool IgnoreScrolling = false;
		private Font FHeaderFont = null;
		
		private ColumnWidthChangingParams colWidthChangeParams = new ColumnWidthChangingParams();
		private ObjectListViewColumns FColumns = new ObjectListViewColumns();
		private ObjectListViewItems FObjects = new ObjectListViewItems();
		private DashStyle FLinesStyle = DashStyle.Dot;
		/// <summary>
		/// -1 means no selection. It can fall out of range after removals, and the SelectedIndex
		/// getter clamps it.
		/// </summary>
		private int FSelectedIndex = -1;
		/// <summary>
		/// Index of the first object drawn at the top of the grid.
		/// </summary>
		private int FViewFrom = 0;

		private EventHandler OnSelectedIndexChanged;
		private ObjectListViewDrawItem OnDrawCell;
		private ObjectListViewGetItemString OnGetCellString;

		public ObjectListView()
		{
			InitializeComponent();
			BackColor = Palette.TextBackColor;
			// Opaque together with the off-screen bitmap in OnPaint means the whole client area is
			// painted in one pass, with no separate background erase.
			SetStyle(ControlStyles.Opaque,true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
			SetStyle(ControlStyles.Selectable,true);
			SetStyle(ControlStyles.ResizeRedraw,true);
		}

		private ArrayList Objects
		{
			get {return FObjects;}
		}

		/// <summary>
		/// Setting an item here does not repaint.
		/// </summary>
		public object this [int index]
		{
			get {return Objects[index];}
			set {Objects[index] = value;}
		}

		public int Add(object value)
		{
			int result = Objects.Add(value);
			this.Invalidate();
			return result;
		}

		
		public void AddRange(ICollection list)
		{
			Objects.AddRange(list);
			this.Invalidate();
		}

		/// <summary>
		/// Gives the backing list itself, so changes made through it do not repaint until something
		/// else invalidates.
		/// </summary>
		public ArrayList ObjectsArray
		{
			get {return Objects;}
		}

		public void Clear()
		{
			// The event fires even when the list was already empty. The view starts at the top again.
			Objects.Clear();
			FViewFrom = 0;
			if(OnSelectedIndexChanged != null)
				OnSelectedIndexChanged(this,EventArgs.Empty);
			this.Invalidate();
		}

		/// <summary>
		/// The event fires only when the removed index equals the selection, compared before the
		/// getter clamps it to the new count. Out-of-range indexes are ignored.
		/// </summary>
		public void RemoveAt(int index)
		{
			if(index >= 0 && index < Objects.Count)
			{
				Objects.RemoveAt(index);
				if(OnSelectedIndexChanged != null && index == FSelectedIndex)
					OnSelectedIndexChanged(this,EventArgs.Empty);
				this.Invalidate();
			}
		}

		public int ObjectCount
		{
			get {return Objects.Count;}
		}

		/// <summary>
		/// Only visible columns are written, their titles and texts HTML-encoded. A column whose
		/// TextAlignment matches none of the three cases gets no align attribute.
		/// </summary>
		public string ToHtmlTableString()
		{
			StringBuilder sb = new StringBuilder();
			// Header row; hidden columns are skipped, and the width attribute takes the column's
			// pixel width.
			sb.Append("<tr>");
			for(int i = 0;i < Columns.Count;i++)
			{
				if(Columns[i].Visible)
					sb.AppendFormat("<th width='{0}'>{1}</th>",
						Columns[i].Width,System.Net.WebUtility.HtmlEncode(Columns[i].Text));
			}
			sb.Append("</tr>");
			for(int r = 0;r < Objects.Count;r++)
			{
				sb.Append("<tr>");
				for(int c = 0;c < Columns.Count;c++)
				{
					string aligm = "";
					switch(Columns[c].TextAlignment)
					{
						case StringAlignment.Center: aligm = "align = 'center'";break;
						case StringAlignment.Near: aligm = "align = 'left'";break;
						case StringAlignment.Far: aligm = "align = 'right'";break;
					}
					if(Columns[c].Visible)
						sb.AppendFormat("<td {0}>{1}</td>" + Environment.NewLine,aligm,System.Net.WebUtility.HtmlEncode(GetCellText(r,c)));
				}
				sb.Append("</tr>" + Environment.NewLine);
			}
			return string.Format("<table>{0}</table>" + Environment.NewLine,sb);
		}

		public DashStyle LinesStyle
		{
			get {return FLinesStyle;}
			set
			{
				FLinesStyle = value;
				this.Invalidate();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		public ObjectListViewColumns Columns
		{
			get {return FColumns;}
		}

		[Description("Индекс выбранного объекта")]
		public int SelectedIndex
		{
			get 
			{
				if(FSelectedIndex >= Objects.Count)
					FSelectedIndex = Objects.Count - 1;
				return FSelectedIndex;
			}
			set
			{
				// Setter order: clamp to [-1, Count-1], scroll ViewFrom so the row is visible,
				// sync the scroll bar, fire the event only when the index really changed, then
				// repaint. Example: 10 objects, 4 visible rows, ViewFrom 0, set to 6: ViewFrom
				// becomes 6-4+1=3.
				int oldSelectedIndex = FSelectedIndex;
				// Read before the clamping; the getter may also show or hide the scroll bar as a
				// side effect.
				int max = MaxViewCount;
				FSelectedIndex = value;
				if(value >= Objects.Count)
					FSelectedIndex = Objects.Count - 1;
				if(value < -1)
					FSelectedIndex = -1;
				if(FSelectedIndex < ViewFrom && FSelectedIndex >= 0)
					ViewFrom = FSelectedIndex;
				if(FSelectedIndex > ViewFrom + max - 1)
					ViewFrom = FSelectedIndex - max + 1;
				if(sbVertical.Visible && !IgnoreScrolling)
					sbVertical.SetValue(FSelectedIndex);
				if(oldSelectedIndex != FSelectedIndex && OnSelectedIndexChanged != null)
					OnSelectedIndexChanged(this,EventArgs.Empty);
				this.Invalidate();
			}
		}

		[Description("Выбранный объект")]
		public object SelectedObject
		{
			// Uses the clamping getter, so a stale index past the end gives the last object.
			get {return SelectedIndex < 0 ? null : Objects[SelectedIndex];}
		}
	
		[Description("Высота заголовка")]
		public int HeaderHeight
		{
			get {return FHeaderHeight;}
			set
			{
				// Zero or negative values are ignored, but the control still repaints.
				if(value > 0)
					FHeaderHeight = value;
				this.Invalidate();
			}
		}

		[Description("Высота строк")]
		public int RowHeight
		{
			get {return FRowHeight;}
			set
			{
				// Zero or negative values are ignored, as with HeaderHeight.
				if(value > 0)
					FRowHeight = value;
				this.Invalidate();
			}
		}

		[Browsable(false)]
		public int BestWidth
		{
			get 
			{
				int total = 0;
				foreach(ObjectListViewColumn col in Columns)
					if(col.Visible)
						total += col.Width;
				// Adds 14 for the 7-pixel inset on each side plus the scroll bar width.
				return total + 14 + sbVertical.Width;
			}
		}

		[Browsable(true)]
		[Description("Occurs when selection changed")]
		public event EventHandler SelectedIndexChanged
		{
			add {OnSelectedIndexChanged += value;}
			remove {OnSelectedIndexChanged -= value;}
		}

		[Description("Вызывается когда необходимо нарисовать ячейку таблицы")]
		public event ObjectListViewDrawItem DrawCell
		{
			add {OnDrawCell += value;}
			remove {OnDrawCell -= value;}
		}

		[Description("Переопределить если необходимо преобразование строки")]
		public event ObjectListViewGetItemString GetCellString
		{
			add {OnGetCellString += value;}
			remove {OnGetCellString -= value;}
		}

		/// <summary>
		/// Every navigation key goes through the SelectedIndex setter, which clamps, so Down or
		/// PageDown past the end stops at the last row. keyData includes modifiers, so Shift+Down
		/// and similar keys fall through to the base.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg,Keys keyData)
		{
			int max = MaxViewCount;
			switch(keyData)
			{
				case Keys.Down:
					SelectedIndex++;
					return true;
				case Keys.PageDown:
					SelectedIndex += max;
					return true;
				case Keys.Up:
					// Keeps Up at row 0 from going to -1, which the setter would accept.
					if(SelectedIndex > 0)
						SelectedIndex--;
					return true;
				case Keys.PageUp:
					if(SelectedIndex - max >= 0)
						SelectedIndex -= max;
					else
						SelectedIndex = 0;
					return true;
				case Keys.Home:
					SelectedIndex = 0;
					return true;
				case Keys.End:
					SelectedIndex = Objects.Count - 1;
					return true;
				default:
					return base.ProcessCmdKey(ref msg,keyData);
			}
		}

		/// <summary>
		/// Returns the index of the column whose right edge lies within 1 pixel of the mouse, and
		/// only inside the header band; otherwise -1. Hidden columns take no space but still count
		/// toward the index.
		/// </summary>
		protected int MouseOnColumnBorder(Point mousePosition)
		{
			if(mousePosition.Y < LeftTop.Y || mousePosition.Y > HeaderHeight + LeftTop.Y)
				return -1;
			
			int colRight = LeftTop.Y;
			int i = 0;
			foreach(ObjectListViewColumn col in FColumns)
			{
				if(col.Visible)
				{
					colRight += col.Width;
					if(mousePosition.X >= colRight-1 && mousePosition.X <= colRight+1)
						return i;
				}
				i++;
			}
			return -1;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While a border drag is active, each move sets the width from the drag start;
			// otherwise the cursor only signals whether a border is under the mouse.
			if(colWidthChangeParams.ColumnIndex != -1)
			{
				FColumns[colWidthChangeParams.ColumnIndex].Width = colWidthChangeParams.GetNewWidth(e.Location);
				this.Invalidate();
			}
			else if(MouseOnColumnBorder(e.Location) != -1)
				this.Cursor = Cursors.VSplit;
			else if(this.Cursor != Cursors.Default)
				this.Cursor = Cursors.Default;
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Ends any border drag and releases the pressed header.
			colWidthChangeParams.ColumnIndex = -1;
			DownColumnIndex = -1;
			this.Invalidate();
			base.OnMouseUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			colWidthChangeParams.ColumnIndex = MouseOnColumnBorder(e.Location);
			
			// A press on a border starts a resize. Otherwise a press below the header selects a
			// row, and a press in the header sorts.
			if(colWidthChangeParams.ColumnIndex != -1) // изменяем ширину колонки
			{
				colWidthChangeParams.StartColumnWidth = FColumns[colWidthChangeParams.ColumnIndex].Width;
				colWidthChangeParams.StartMouseLocation = e.Location;
			}
			else
			{
				Point p = e.Location;
				if(p.Y >= LeftTop.Y + HeaderHeight)
					SelectedIndex = ( e.Location.Y - LeftTop.Y - HeaderHeight) / RowHeight + ViewFrom;
				else
				{
					DownColumnIndex = FindColumnToSort(e.Location);
					this.Invalidate();
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Sorts by the column whose right edge first passes X, and returns its index. Columns that
		/// are not Sortable or have an empty Name give -1 and sort nothing.
		/// </summary>
		private int FindColumnToSort(Point point)
		{
			int positX = LeftTop.X;
			int index = 0;
			foreach(ObjectListViewColumn col in Columns)
			{
				if(col.Visible)
					positX += col.Width;
				if(positX > point.X)
				{
					if(col.Sortable && col.Name != "")
					{
						Sort(col,index);
						return index;
					}
					else
						return -1;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// A repeated click on the same column toggles the order, and any other column starts
		/// ascending.
		/// </summary>
		private void Sort(ObjectListViewColumn col,int index)
		{
            ColumnComparer comp = new ColumnComparer();
			if(SortedColumnIndex == index)
			{
				if(SortOrder == System.Windows.Forms.SortOrder.Ascending)
					SortOrder = System.Windows.Forms.SortOrder.Descending;
				else
					SortOrder = System.Windows.Forms.SortOrder.Ascending;
			}
			else
				SortOrder = System.Windows.Forms.SortOrder.Ascending;
			comp.SortOrder = SortOrder;
			SortedColumnIndex = index;
			comp.PropertyName = col.Name;
			// Reorders the backing list itself, so indexes, including SelectedIndex, then refer to
			// the new order.
			Objects.Sort(comp);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			int index = MouseOnColumnBorder(e.Location);
			if(index != -1)
			{
				// Fits the column to the widest text measured during the last paint, plus 2.
				// MaxColumnWidth is reset and refilled on each paint.
				Columns[index].Width = Columns[index].MaxColumnWidth + 2;
			}
			else if(e.Y > HeaderHeight + LeftTop.Y)
				base.OnMouseDoubleClick(e);
			this.Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// One row per wheel event, whatever the size of Delta.
			if(e.Delta > 0 && SelectedIndex > 0)
				SelectedIndex --;
			if(e.Delta < 0)
				SelectedIndex ++;
			base.OnMouseWheel (e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			int max = MaxViewCount;
			// After a resize, keeps the view filled to the bottom and the selected row inside the
			// visible rows; ViewFrom clamps any negative result to 0.
			if(max > Objects.Count - ViewFrom)
				ViewFrom = Objects.Count - max;
			if(SelectedIndex >= ViewFrom + max)
				ViewFrom = SelectedIndex - max + 1;
			// Keeps the scroll bar at the right edge, inside the 7-pixel inset.
			sbVertical.Left = this.Width - 7 - sbVertical.Width;
		}

		#region Рисование

		protected void DrawCellDefault(ObjectListViewDrawItemArgs e)
		{
			StringFormat format = new StringFormat();
			format.Alignment = e.Alignment;
			format.LineAlignment = StringAlignment.Center;
			string text = e.Text;
			// Each pass removes four characters and adds "...", so the text shrinks by one
			// character. Example: "abcdefgh" becomes "abcd...", then "abc...". Text of three
			// characters or fewer is drawn as it is, even when it overflows.
			while(text.Length > 3 && e.Graphics.MeasureString(text,e.Font).Width > e.ClipRectangle.Width)
				text = text.Substring(0,text.Length - 4) + "...";
			e.Graphics.DrawString(text,e.Font,new SolidBrush(e.ForeColor),e.ClipRectangle,format);	
		}

		/// <summary>
		/// Draws a raised beveled button, or a sunken one with the text moved 1 pixel right and
		/// down when down is true.
		/// </summary>
		protected virtual void DrawColumnHeader(ObjectListViewDrawItemArgs e,bool down)
		{
			Graphics gr = e.Graphics;
			Rectangle rect = e.ClipRectangle;
			ObjectListViewColumn col = Columns[e.ColumnIndex];

			gr.FillRectangle(new SolidBrush(Palette.Colors[3]),rect);

			Pen pen = new Pen(Palette.Colors[10]);
			gr.DrawRectangle(pen,rect);

			if(!down)
			{
				pen.Color = Palette.Colors[2];
				gr.DrawLine(pen,rect.Left + 1,rect.Top + 1,rect.Left + rect.Width - 2,rect.Top + 1);
				gr.DrawLine(pen,rect.Left + 1,rect.Top + 1,rect.Left + 1,rect.Height + rect.Top - 2);

				pen.Color = Palette.Colors[1];
				gr.DrawLine(pen,rect.Left + 2,rect.Top + 2,rect.Left + rect.Width - 3,rect.Top + 2);
				gr.DrawLine(pen,rect.Left + 2,rect.Top + 2,rect.Left + 2,rect.Height + rect.Top - 3);

				pen.Color = Palette.Colors[5];
				gr.DrawLine(pen,rect.Left + 1,rect.Height + rect.Top - 1,rect.Left + rect.Width - 1,rect.Height + rect.Top - 1);
				gr.DrawLine(pen,rect.Left + rect.Width - 1,rect.Top + 1,rect.Left + rect.Width - 1,rect.Height + rect.Top - 1);
				
				pen.Color = Palette.Colors[4];
				gr.DrawLine(pen,rect.Left + 2,rect.Height + rect.Top - 2,rect.Left + rect.Width - 2,rect.Height + rect.Top - 2);
				gr.DrawLine(pen,rect.Left + rect.Width - 2,rect.Top + 2,rect.Left + rect.Width - 2,rect.Height + rect.Top - 2);
			}
			else
			{
				pen.Color = Palette.Colors[5];
				gr.DrawRectangle(pen,rect.Left + 1,rect.Top + 1,rect.Width - 2,rect.Height - 2);

				rect.Offset(1,1);
			}
			StringFormat format = new StringFormat();
			format.Alignment = e.Alignment;
			format.LineAlignment = StringAlignment.Center;
			string text = col.Text;
			if(e.TruncText)
				while(text.Length > 3 && gr.MeasureString(text,e.Font).Width > rect.Width)
					text = text.Substring(0,text.Length - 4) + "...";
			e.Graphics.DrawString(text,e.Font,new SolidBrush(e.ForeColor),rect,format);
		}

		protected void DrawColumnHeaders(Graphics gr)
		{
			Point location = LeftTop;
			Rectangle rect = new Rectangle(location.X,LeftTop.Y,20,HeaderHeight);
			int i = 0;
			foreach(ObjectListViewColumn col in Columns)
			{
				// Resets the measured width so that this paint's cells rebuild it. This is why
				// headers must be drawn before the rows in OnPaint.
				col.MaxColumnWidth = 10;
				if(col.Visible)
				{
					rect.Width = col.Width;
					ObjectListViewDrawItemArgs e = new ObjectListViewDrawItemArgs(gr, rect, col,i,col.Alignment);
					e.Font = HeaderFont;
					e.ForeColor = Palette.Colors[10];
					e.TruncText = col.TruncHeaderText;
					DrawColumnHeader(e,DownColumnIndex == i);
					rect.Offset(col.Width,0);
				}
				i++;
			}
		}

		/// <summary>
		/// With a GetCellString handler and ConvertValueString on the column, the handler gets the
		/// raw value, possibly null, and the column index. Otherwise the value's text is used, with
		/// FormatString applied to DateTime values only. A missing value gives an empty string.
		/// </summary>
		protected string GetCellText(int objIndex,int colIndex)
		{
			string text = "";
			if(this.OnGetCellString != null && Columns[colIndex].ConvertValueString)
				text = OnGetCellString(GetObject(Objects[objIndex],Columns[colIndex].Name),colIndex);
			else
				GetPropertyValueByName(Objects[objIndex],Columns[colIndex].Name,Columns[colIndex].FormatString,ref text);
			return text;
		}

		/// <summary>
		/// Everything is drawn into a bitmap of the client size and then copied in one call, giving
		/// flicker-free output together with the Opaque style.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle clientRect = this.ClientRectangle;
			Bitmap b = new Bitmap(clientRect.Width, this.ClientRectangle.Height);
			Graphics gr = Graphics.FromImage(b);
			using(SolidBrush back = new SolidBrush(this.BackColor))
				gr.FillRectangle(back,this.ClientRectangle);
			DrawColumnHeaders(gr);
			{
				Point drawLocation = LeftTop;
				Rectangle rect = new Rectangle(drawLocation.X,LeftTop.Y,20,HeaderHeight);
				int index = 0;
				// Reading MaxViewCount here can also show or hide the scroll bar before the rows
				// are laid out.
				int maxForThis = MaxViewCount;
				for(int r = ViewFrom;r < Objects.Count && r < ViewFrom + maxForThis;r++)
				{
					// Rows start 1 pixel below the header band, counted from ViewFrom.
					rect = new Rectangle(LeftTop.X,GridRect.Y + RowHeight * (r - ViewFrom) + 1,20,RowHeight);
					index = 0;
					foreach(ObjectListViewColumn col in Columns)
					{
						rect.Width = col.Width;
						if(col.Visible)
						{
							rect.Width = col.Width;
							// The handler gets the cell rectangle shrunk by 1 pixel on each side,
							// so its drawing stays inside the grid lines.
							ObjectListViewDrawItemArgs cellArgs = new ObjectListViewDrawItemArgs(gr,new Rectangle(rect.Left+1,rect.Top+1,rect.Width-2,rect.Height-2),Objects[r],index,col.TextAlignment);
							cellArgs.Text = GetCellText(r, index);
                            // Measured with the cell font, not HeaderFont, to feed the
                            // double-click auto-fit.
                            int measureWidth = Size.Round(gr.MeasureString(cellArgs.Text, Font)).Width;
							if(measureWidth > col.MaxColumnWidth - 2)
								col.MaxColumnWidth = measureWidth + 2;
							if(r == SelectedIndex)
							{
								cellArgs.ForeColor = Palette.Colors[1];
								cellArgs.BackColor = Palette.Colors[6];
							}
							else
							{
								cellArgs.ForeColor = ForeColor;
								cellArgs.BackColor = BackColor;
							}
							cellArgs.Font = Font;
							using(Pen p = new Pen(Palette.Colors[8]))
							using(SolidBrush cellBack = new SolidBrush(cellArgs.BackColor))
							{
								p.DashStyle = LinesStyle;
								gr.FillRectangle(cellBack,rect);
								gr.DrawRectangle(p,rect);
							}
							// A DrawCell handler replaces the default text drawing. Background and
							// grid lines are already painted.
							if(this.OnDrawCell != null)
								OnDrawCell(cellArgs);
							else
								DrawCellDefault(cellArgs);
							
							rect.Offset(col.Width,0);
						}
						index++;
					}
				}
				e.Graphics.DrawImageUnscaledAndClipped(b,this.ClientRectangle);
			}
			gr.Dispose();
			b.Dispose();
		}

		#region Scroll bar
		/// <summary>
		/// The flag stops the SelectedIndex setter and MaxViewCount from writing the value back to
		/// the bar while it is the source, and finally clears it even if the setter throws.
		/// </summary>
		private void sbVertical_ValueChanged(object sender, EventArgs e)
		{
			try
			{
				IgnoreScrolling = true;
				if(sbVertical.Visible)
				{
					SelectedIndex = sbVertical.Value;
				}
			}
			finally
			{
				IgnoreScrolling = false;
			}
		}
		#endregion

		/// <summary>
		/// Fixed 7-pixel inset on both axes. GridRect and BestWidth subtract twice this, that is
		/// 14.
		/// </summary>
		Point LeftTop
		{
			get {return new Point(7,7);}
		}

		private int ViewFrom
		{
			get {return FViewFrom;}
			// Clamps to [0, Count - MaxViewCount], so the last page is never left partly empty.
			// Example: 10 objects, 4 rows visible: the largest value is 6; with 3 objects it is 0.
			set
			{
				FViewFrom = value;
				if(FViewFrom >= Objects.Count - MaxViewCount)
					FViewFrom = Objects.Count - MaxViewCount;
				if(FViewFrom < 0)
					FViewFrom = 0;
			}
		}

		/// <summary>
		/// Number of whole rows that fit under the header. When fewer rows fit than there are
		/// objects, it also shows the scroll bar and sets its range, unless the bar is the source
		/// of the change.
		/// </summary>
		private int MaxViewCount
		{
			get 
			{
				int count = GridRect.Height / RowHeight;
				if(count < Objects.Count)
				{
					if(!IgnoreScrolling)
					{
						sbVertical.Visible = true;
						sbVertical.Max = Objects.Count - 1;
						sbVertical.SetValue(FSelectedIndex);
					}
				}
				else
					sbVertical.Visible = false;
				return count;
			}
		}

		/// <summary>
		/// Name may be a dotted path such as "A.B", resolved one property per level. A missing
		/// property or a null value on the way gives null.
		/// </summary>
		static object GetObject(object obj,string name)
		{
			if(name.Contains("."))
			{
				int index = name.IndexOf('.');
				string propName = name.Substring(0,index);
				string propName2 = name.Substring(index + 1);
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj.GetType());
				PropertyDescriptor prop = props[propName];
				object value = prop == null ? null : prop.GetValue(obj);
				return value == null ? null : GetObject(value, propName2);
			}
			else
			{
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(obj.GetType());
				PropertyDescriptor prop = props[name];
				if(prop == null)
					return null;
				else
					return prop.GetValue(obj);
			}
		}

		/// <summary>
		/// Returns false and leaves value untouched when the path resolves to null.
		/// </summary>
		private bool GetPropertyValueByName(object obj,string name,string format,ref string value)
		{
			object o = GetObject(obj,name);
			if(o == null)
				return false;
			value = o.ToString();
			if(o is DateTime && format != "")
				value = ((DateTime)o).ToString(format);
			return true;
		}

		/// <summary>
		/// Area below the header inside the insets, narrowed by the scroll bar width when the bar
		/// is visible.
		/// </summary>
		private Rectangle GridRect
		{
			get 
			{
				Point p = LeftTop;
				p.Offset(0,HeaderHeight);
				Size s = new Size(Width - 14,Height - HeaderHeight - 14);
				if(sbVertical.Visible) 
					s.Width -= sbVertical.Width;
				Rectangle r = new Rectangle(p,s);
				return r;
			}
		}

		/// <summary>
		/// Falls back to the control's Font when none is set; setting null restores that fallback.
		/// </summary>
		public Font HeaderFont
		{
			get 
			{
				if(FHeaderFont != null)
					return FHeaderFont;
				else
					return this.Font;
			}
			set
			{
				FHeaderFont = value;
				this.Invalidate();
			}
		}

		#endregion

		#region Components
		private System.ComponentModel.IContainer components = null;
		private Border border;
		private ScrollBar sbVertical;
		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.border = new WindowSkin.Border();
            this.sbVertical = new WindowSkin.ScrollBar();
            this.SuspendLayout();
            // 
            // border
            // 
            this.border.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (54)))), ((int) (((byte) (98)))), ((int) (((byte) (101)))));
            this.border.Dock = System.Windows.Forms.DockStyle.Fill;
            this.border.Location = new System.Drawing.Point(0, 0);
            this.border.MinimizedBox = false;
            this.border.Name = "border";
            this.border.ShowCaption = false;
            this.border.Size = new System.Drawing.Size(601, 459);
            this.border.Sizeable = false;
            this.border.TabIndex = 0;
            this.border.TabStop = false;
            // 
            // sbVertical
            // 
            this.sbVertical.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.sbVertical.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (197)))), ((int) (((byte) (212)))), ((int) (((byte) (214)))));
            this.sbVertical.Location = new System.Drawing.Point(580, 7);
            this.sbVertical.Max = 100;
            this.sbVertical.Name = "sbVertical";
            this.sbVertical.Orientation = System.Windows.Forms.ScrollOrientation.VerticalScroll;
            this.sbVertical.Size = new System.Drawing.Size(14, 445);
            this.sbVertical.TabIndex = 1;
            this.sbVertical.Value = 0;
            this.sbVertical.ValueChanged += new System.EventHandler(this.sbVertical_ValueChanged);
            // 
            // ObjectListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.sbVertical);
            this.Controls.Add(this.border);
            this.Name = "ObjectListView";
            this.Size = new System.Drawing.Size(601, 459);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
