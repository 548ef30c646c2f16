/*
 * Paints a grid with fixed column widths: a two-row header of column titles, then one row per data
 * line, each read as strings through the virtual Item and RowCount members. By default these read
 * the built-in results table. OnPaint draws the header first, because DrawCaption sets
 * FCaptionWidth, which row backgrounds use as their fill width, and it also sets the centering of
 * the shared StringFormat. The SelectedRow setter clamps the selection, scrolls ViewFrom so the
 * selected row stays visible, and repaints only when something changed. Mouse clicks and the Up
 * and Down keys move the selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin{
    public class StringGridDrawer : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// These brushes and pens, the StringFormat and the four fonts from the constructor are all
		/// released in Dispose.
		/// </summary>
		protected System.Drawing.Brush caption_brush = new System.Drawing.SolidBrush(Palette.ForeColor);
		protected System.Drawing.Brush selected_text_brush = new System.Drawing.SolidBrush(Palette.ActiveCaptionColor);
		protected System.Drawing.Brush selected_line_brush = new System.Drawing.SolidBrush(Palette.Colors[9]);
		protected System.Drawing.Brush line_brush = new System.Drawing.SolidBrush(Palette.TextBackColor);
		protected System.Drawing.Pen border_pen = new System.Drawing.Pen(Palette.Colors[9]);
		protected System.Drawing.Pen selected_border_pen = new System.Drawing.Pen(Palette.Colors[2]);
		protected System.Drawing.StringFormat sf = new StringFormat();
        
		protected System.Drawing.Font caption_font;
		protected System.Drawing.Font caption_font_bold;
		protected System.Drawing.Font line_font;
		protected System.Drawing.Font line_font_bold;
        
		/// <summary>
		/// This is the default data that Item and RowCount read; each row needs seven entries, for
		/// columns 0 to 6.
		/// </summary>
		string [][] results = new string[][]{
			new string[]{"", "2", "13", "1500", "10", "", ""},
			new string[]{"2","","12","","","10", "200"},
			new string[]{"", "2", "11", "", "", "11", "540"},
			new string[]{"", "2", "1", "", "", "12", "1100"},
			new string[]{"", "2", "11", "", "", "13", "1500"},
			new string[]{"2","","15","1500", "10", "", ""},
			new string[]{"2","","10","1500", "10", "", ""},
			new string[]{"2","","8","1500", "10", "", ""}
		};

		/// <summary>
		/// Holds 100 until the first DrawCaption call, which resets it to the header's total width.
		/// </summary>
		private int FCaptionWidth = 100;
		private int FSelectedRow;
		private int FViewFrom;
		private System.ComponentModel.IContainer components;
		private WindowSkin.Border border1;
		private WindowSkin.ScrollBar sbVertical;

		/// <summary>
		/// There is no bounds check here, so a subclass that changes RowCount must also supply
		/// matching data.
		/// </summary>
		public virtual string Item(int aRow, int aCol)
		{
			return results[aRow][aCol];
		}

		public StringGridDrawer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            
			// The control is made selectable so it can take focus and receive the Up and Down keys
			// in ProcessCmdKey.
			this.SetStyle(ControlStyles.Selectable, true);
            
			caption_font = new Font("Microsoft Sans Serif", 7f);
			caption_font_bold = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold);
			line_font = new Font("Microsoft Sans Serif", 7f);
			line_font_bold = new Font("Microsoft Sans Serif", 8f, FontStyle.Bold);
		}

		/// <summary>
		/// MeasureWidth is the unit for every column width. For example, 48*2/3 = 32 and 48*7/8 =
		/// 42, using integer division.
		/// </summary>
		protected int MeasureWidth
		{
			get{return 48;}
		}
		protected int CaptionHeight
		{
			get{return 17;}
		}
		protected int RowHeight
		{
			get{return 17;}
		}

		protected virtual void DrawCaption(Graphics gr, int x, int y)
		{
			FCaptionWidth = 0;
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			// The first four title cells are two caption rows tall (34 pixels). With widths 32,
			// 42, 42, 48, 72 and 72, FCaptionWidth comes to 308.
			Rectangle r = new Rectangle(x, y, MeasureWidth*2/3, CaptionHeight*2);
			gr.DrawRectangle(border_pen, r);
			FCaptionWidth += r.Width;
			gr.DrawString("Game No", caption_font, caption_brush, r, sf);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth*7/8;
			FCaptionWidth += r.Width;
			gr.DrawString("Doubler", caption_font, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			FCaptionWidth += r.Width;
			gr.DrawString("Propose", caption_font, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth;
			FCaptionWidth += r.Width;
			gr.DrawString("Number of Remained Checkers", caption_font, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth*3/2;
			r.Height = CaptionHeight;
			FCaptionWidth += r.Width;
			gr.DrawString("Oscar", caption_font_bold, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth*3/2;
			r.Height = CaptionHeight;
			FCaptionWidth += r.Width;
			gr.DrawString("Victor", caption_font_bold, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			// This moves back by one 72-pixel cell and down one caption row, then draws three
			// 48-pixel cells side by side on the second header row.
			r.Offset(-r.Width, r.Height);
			r.Width = MeasureWidth;
			gr.DrawString("SMP", caption_font, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			gr.DrawString("IMP", line_font_bold, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
			r.Offset(r.Width, 0);
			gr.DrawString("SMP", caption_font, caption_brush, r, sf);
			gr.DrawRectangle(border_pen, r);
		}

		protected virtual void DrawLine(Graphics gr, int lineIndex, int x, int y)
		{
			// The row cells are 32, 42, 42, 48, 48, 24, 24 and 48 pixels wide, which also total
			// 308, so the background fill by FCaptionWidth lines up with the cell borders.
			Rectangle r = new Rectangle(x, y, MeasureWidth*2/3, RowHeight);
			Brush br = null;
			Pen pen;
			if (SelectedRow == lineIndex) 
			{
				pen = selected_border_pen;
				br = selected_text_brush;
				// The whole row is filled before the cells are drawn so the selection color sits
				// behind the text and borders.
				gr.FillRectangle(selected_line_brush, r.X, r.Y, FCaptionWidth, RowHeight);
			}
			else
			{
				pen = border_pen;
				br  = caption_brush;
				gr.FillRectangle(line_brush, r.X, r.Y, FCaptionWidth, RowHeight);
			}
            
			gr.DrawRectangle(pen, r);
			gr.DrawString((lineIndex+1).ToString(), line_font_bold, br, r, sf);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth*7/8;
			gr.DrawString(Item(lineIndex, 0), line_font_bold, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			gr.DrawString(Item(lineIndex, 1), line_font_bold, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth;
			gr.DrawString(Item(lineIndex, 2), line_font_bold, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth;
			gr.DrawString(Item(lineIndex, 3), line_font, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth/2;
			gr.DrawString(Item(lineIndex, 4), line_font_bold, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			gr.DrawString(Item(lineIndex, 5), line_font_bold, br, r, sf);
			gr.DrawRectangle(pen, r);
			r.Offset(r.Width, 0);
			r.Width = MeasureWidth;
            
			gr.DrawString(Item(lineIndex, 6), line_font, br, r, sf);
			gr.DrawRectangle(pen, r);
		}

		protected virtual void DrawFooter(Graphics gr, int x, int y)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawCaption(e.Graphics, 7, 7);
			// Rows start below the margin and the two-row header, at y = 7 + 34 = 41.
			int yOffset = 7 + 2*CaptionHeight;
			// The loop draws at most ViewLineCount rows from ViewFrom and stops at the last data
			// row.
			for (int i = 0; i < RowCount && i < ViewLineCount; i++)
				if ((i + ViewFrom) < RowCount)
					DrawLine(e.Graphics, i + ViewFrom, 7, yOffset + i * RowHeight);
		}


		public virtual int RowCount
		{
			get{return results.Length;}
		}

		/// <summary>
		/// ViewFrom is the index of the first visible data row; only the SelectedRow setter changes
		/// it.
		/// </summary>
		int ViewFrom
		{
			get{ return FViewFrom;}
			set{FViewFrom = value;}
		}

		int ViewLineCount
		{
			// Integer division drops a partly visible row. At the designer height of 206, this
			// gives (206 - 14 - 34) / 17 = 158 / 17 = 9 rows.
			get{return LinesTotalHeight / RowHeight;}
		}

		int LinesTotalHeight
		{
			// The 14 pixels are the 7-pixel margin at the top and bottom.
			get{return base.Height - 14 - CaptionHeight * 2;}
		}

		public int SelectedRow
		{
			get{return this.FSelectedRow;}
			// A value at or past RowCount clamps to the last row. A negative value leaves the
			// selection unchanged, which makes Up on row 0 do nothing. With no rows, any
			// non-negative value sets -1.
			set
			{
				bool prp = false;
				if (value >= RowCount)
				{
					prp = FSelectedRow != RowCount - 1;
					FSelectedRow = RowCount - 1;
				}
				else if (value >= 0)
				{
					prp = FSelectedRow != value;
					FSelectedRow = value;
				}
				// If the selection falls below the view, the view scrolls so the selection is its
				// last visible row. For example, with 9 visible rows, row 12 selected and ViewFrom
				// 0, 9 < 13, so ViewFrom becomes 4.
				if ((LinesTotalHeight / RowHeight) < (FSelectedRow - ViewFrom + 1))
				{
					ViewFrom = FSelectedRow - (LinesTotalHeight / RowHeight) + 1;
					prp = true;
				}
				else if ((FSelectedRow < ViewFrom) && (FSelectedRow >= 0))
				{
					ViewFrom = FSelectedRow;
					prp = true;
				}
				else ViewFrom = ViewFrom;
            
				// Repainting happens only when the selection or the view changed.
				if (prp) Invalidate();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only the Y position is used. A click on the header selects the first visible row,
			// and a click below the last row slot selects the last slot, which the setter clamps
			// to the data.
			int y = 7 + CaptionHeight * 2;
			if (e.Y < y)
			{
				this.SelectedRow = ViewFrom;
			}
			else if (e.Y > (y + ViewLineCount * RowHeight))
			{
				this.SelectedRow = ViewFrom + ViewLineCount - 1;
			}
			else
				this.SelectedRow = ViewFrom + (e.Y - y) / RowHeight;
			base.OnMouseDown (e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Up from row 0 passes -1, which the setter ignores; Down past the end is clamped.
			// Both keys still go on to the base class.
			if (keyData == Keys.Up) this.SelectedRow -= 1;
			if (keyData == Keys.Down) this.SelectedRow += 1;
			return base.ProcessCmdKey (ref msg, keyData);
		}


		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// The scrollbar is kept 7 pixels from the right edge, with its top level with the
			// first data row and its height matching the whole visible rows. At a height of 206,
			// that is 9 * 17 = 153 pixels.
			sbVertical.Location = new Point(this.Width - 7 - sbVertical.Width, 7 + CaptionHeight * 2);
			sbVertical.Height = ViewLineCount * RowHeight;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// These drawing objects were created by this class in its field initializers and
				// constructor, so they are disposed here along with the designer container.
				foreach(IDisposable drawingObject in new IDisposable[]{ caption_brush, selected_text_brush, selected_line_brush,
					line_brush, border_pen, selected_border_pen, sf, caption_font, caption_font_bold, line_font, line_font_bold })
					drawingObject.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.border1 = new WindowSkin.Border();
			this.sbVertical = new WindowSkin.ScrollBar();
			this.SuspendLayout();
			// 
			// border1
			// 
			this.border1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(132)), ((System.Byte)(62)), ((System.Byte)(33)));
			this.border1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.border1.Location = new System.Drawing.Point(0, 0);
			this.border1.MinimizedBox = false;
			this.border1.Name = "border1";
			this.border1.ShowCaption = false;
			this.border1.Size = new System.Drawing.Size(477, 206);
			this.border1.Sizeable = false;
			this.border1.TabIndex = 0;
			this.border1.TabStop = false;
			// 
			// sbVertical
			// 
			this.sbVertical.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(203)), ((System.Byte)(189)));
			this.sbVertical.Location = new System.Drawing.Point(442, 23);
			this.sbVertical.Max = 100;
			this.sbVertical.Name = "sbVertical";
			this.sbVertical.Orientation = System.Windows.Forms.ScrollOrientation.VerticalScroll;
			this.sbVertical.Size = new System.Drawing.Size(10, 171);
			this.sbVertical.TabIndex = 1;
			this.sbVertical.Value = 0;
			// 
			// StringGridDrawer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.sbVertical);
			this.Controls.Add(this.border1);
			this.Name = "StringGridDrawer";
			this.Size = new System.Drawing.Size(477, 206);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
