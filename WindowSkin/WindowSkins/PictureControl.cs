/*
 * Shows a bitmap inside a bordered control and scrolls it with two skin scrollbars. Setting
 * Picture or PictureSize replaces the bitmap and resets each scrollbar's Max to the picture size
 * minus the visible area. Scrolling or resizing invalidates the control, and OnPaint draws the
 * scrolled part of the bitmap 7 pixels in from the edge. The mouse wheel scrolls vertically or
 * horizontally depending on where the pointer is. Double-click coordinates are shifted by the
 * scroll offsets before the event is raised.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowSkins
{
	public class PictureControl : System.Windows.Forms.UserControl
	{
		public PictureControl()
		{
			InitializeComponent();
			// Opaque means the system paints no background; OnPaint fills the whole area itself.
			// ResizeRedraw is off because OnResize invalidates explicitly.
			SetStyle(ControlStyles.Opaque,true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

			// This reads the scrollbars, so it must run after InitializeComponent has created
			// them.
			SetScrollMaximums();
		}

		/// <summary>
		/// Starts as a 10 by 10 bitmap, so OnPaint and SetScrollMaximums have an image before
		/// Picture is first set.
		/// </summary>
		private System.Drawing.Bitmap FPicture = new Bitmap(10, 10);

		private Point LeftTop = new Point(7, 7);

		public Size PictureSize
		{
			set
			{
				// Replaces the picture with a new blank bitmap of that size, so earlier contents
				// are lost.
				FPicture = new Bitmap(value.Width, value.Height);
				SetScrollMaximums();
			}
			get{ return FPicture.Size; }
		}

		public Bitmap Picture
		{
			set
			{
				FPicture = value;
				SetScrollMaximums();
				Invalidate();
			}
			get{ return FPicture; }
		}

		/// <summary>
		/// Получить координаты рисуемого прямоугольника для кисти
		/// </summary>
		private Rectangle ClipRect
		{
			get
			{
				// The visible area is as wide as hScroll and as tall as vScroll. With the designer
				// sizes that is 346 by 239.
				return new Rectangle(
					new Point(0, 0),
					new Size(hScroll.Size.Width, vScroll.Size.Height) );
			}
		}

		/// <summary>
		/// Получить координаты левого верхнего угла рисуемой картинки
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public Point GetPicturePoint(Point location)
		{
			// Control point to image point: add the scroll offsets, then remove the 7-pixel inset
			// where the image is drawn. A click at (57, 27) with offsets (100, 0) maps to (150,
			// 20).
			return new Point(location.X + hScroll.Value - 7, location.Y + vScroll.Value - 7);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle clipReg = e.ClipRectangle;
			if( clipReg.IsEmpty )
				return;

			Rectangle clipRect = ClipRect;
			// Moves the visible area into image coordinates, so the rectangle covers the part of
			// the picture currently scrolled into view.
			clipRect.Offset(hScroll.Value, vScroll.Value);

			// Выводим красиво
			Bitmap bitmap = new Bitmap(Width, Height);
			Graphics graphics = Graphics.FromImage(bitmap);
			
			using(SolidBrush back = new SolidBrush(BackColor))
				graphics.FillRectangle(back, 0, 0, Width, Height);
			// Draws the scrolled source region at the 7-pixel inset inside the border.
			graphics.DrawImage(FPicture, 7, 7, clipRect, GraphicsUnit.Pixel);
			// ClipRect.Location is always (0, 0), so the finished bitmap is drawn from the
			// control's top-left corner.
			e.Graphics.DrawImage(bitmap, ClipRect.Location);
			graphics.Dispose();
			bitmap.Dispose();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			WindowSkin.ScrollBar scroll = vScroll;
			// Points below the line y = (Height + x) / 2 scroll horizontally when hScroll is
			// enabled. With Height 263, at x = 0 that means y above 131.
			if( e.Y > (Height + e.X) / 2 )
				if( hScroll.Enabled )
					scroll = hScroll;
			// The step is a twentieth of the range but never under 20: Max 1000 gives 50, and Max
			// 200 gives 20.
			int delta = scroll.Max / 20;
			if( delta < 20 )
				delta = 20;
			if( e.Delta < 0 )
			{
				// Clamps so the value never passes Max or drops below 0.
				if( scroll.Value > scroll.Max - delta )
					scroll.Value = scroll.Max;
				else scroll.Value += delta;
			}
			else if( e.Delta > 0 )
			{
				if( scroll.Value < delta )
					scroll.Value = 0;
				else scroll.Value -= delta;
			}
			base.OnMouseWheel (e);
		}

		private void SetScrollMaximums()
		{
			Rectangle ClipReg = ClipRect;

			// The maximum is how far the picture reaches past the visible area. A 500 by 400
			// picture with a 346 by 239 area gives hScroll.Max 154 and vScroll.Max 161. A picture
			// smaller than the area gives a negative maximum.
			vScroll.Max = FPicture.Size.Height - ClipReg.Height;
			hScroll.Max = FPicture.Size.Width - ClipReg.Width;
		}

		#region Комканина, которую лучше не трогать
		private WindowSkin.ScrollBar vScroll;
		private WindowSkin.ScrollBar hScroll;
		private System.ComponentModel.IContainer components;
		private WindowSkin.Border border1;
		private WindowSkin.Button btnRightBottom;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.vScroll = new WindowSkin.ScrollBar();
			this.hScroll = new WindowSkin.ScrollBar();
			this.border1 = new WindowSkin.Border();
			this.btnRightBottom = new WindowSkin.Button();
			this.SuspendLayout();
			// 
			// vScroll
			// 
			this.vScroll.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
				| System.Windows.Forms.AnchorStyles.Bottom);
			this.vScroll.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.vScroll.Location = new System.Drawing.Point(354, 7);
			this.vScroll.Max = 100;
			this.vScroll.Name = "vScroll";
			this.vScroll.Orientation = System.Windows.Forms.ScrollOrientation.VerticalScroll;
			this.vScroll.Size = new System.Drawing.Size(10, 239);
			this.vScroll.TabIndex = 0;
			this.vScroll.Value = 0;
			this.vScroll.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
			// 
			// hScroll
			// 
			this.hScroll.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.hScroll.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.hScroll.Location = new System.Drawing.Point(7, 246);
			this.hScroll.Max = 100;
			this.hScroll.Name = "hScroll";
			this.hScroll.Orientation = System.Windows.Forms.ScrollOrientation.HorizontalScroll;
			this.hScroll.Size = new System.Drawing.Size(346, 10);
			this.hScroll.TabIndex = 1;
			this.hScroll.Value = 0;
			this.hScroll.ValueChanged += new System.EventHandler(this.Scroll_ValueChanged);
			// 
			// border1
			// 
			this.border1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.border1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.border1.Location = new System.Drawing.Point(0, 0);
			this.border1.MinimizedBox = false;
			this.border1.Name = "border1";
			this.border1.ShowCaption = false;
			this.border1.Size = new System.Drawing.Size(370, 263);
			this.border1.Sizeable = false;
			this.border1.TabIndex = 10000;
			this.border1.TabStop = false;
			// 
			// btnRightBottom
			// 
			this.btnRightBottom.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)
				| System.Windows.Forms.AnchorStyles.Bottom);
			this.btnRightBottom.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.btnRightBottom.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnRightBottom.Down = false;
			this.btnRightBottom.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.btnRightBottom.Image = null;
			this.btnRightBottom.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnRightBottom.Location = new System.Drawing.Point(353, 246);
			this.btnRightBottom.Name = "btnRightBottom";
			this.btnRightBottom.RadioButton = false;
			this.btnRightBottom.Size = new System.Drawing.Size(10, 10);
			this.btnRightBottom.TabIndex = 3;
			this.btnRightBottom.TabStop = false;
			this.btnRightBottom.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnRightBottom.Click += new System.EventHandler(this.btnRightBottom_Click);
			// 
			// PictureControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.btnRightBottom);
			this.Controls.Add(this.border1);
			this.Controls.Add(this.hScroll);
			this.Controls.Add(this.vScroll);
			this.Name = "PictureControl";
			this.Size = new System.Drawing.Size(370, 263);
			this.ResumeLayout(false);

		}
		#endregion

		private void Scroll_ValueChanged(object sender, System.EventArgs e)
		{
			// Both scrollbars share this handler, so either one scrolling repaints the whole
			// control.
			Invalidate();
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize (e);
			// The anchors resize the scrollbars along with the control, which changes ClipRect, so
			// the maximums must be recomputed here.
			SetScrollMaximums();
			Invalidate();
		}

		private void btnRightBottom_Click(object sender, System.EventArgs e)
		{
			// Scrolls to the picture's bottom-right corner.
			vScroll.Value = vScroll.Max;
			hScroll.Value = hScroll.Max;
		}
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// Adds only the scroll offsets and does not remove the 7-pixel inset that
			// GetPicturePoint subtracts.
			MouseEventArgs me1 = new MouseEventArgs(e.Button, e.Clicks,
				e.X + hScroll.Value, e.Y + vScroll.Value, e.Delta);
			base.OnMouseDoubleClick (me1);
		}
	}
}
