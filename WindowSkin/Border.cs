#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#endregion

namespace WindowSkin
{
	/// <summary>
	/// Border is a skin control. It docks to Fill and limits its own Region to a frame, so the host
	/// form's other controls show through the middle.
	/// </summary>
	[DefaultEvent("FormMoved")]
	public class Border : UserControl
	{
		/// <summary>
		/// This is the width, in pixels, of the strips along each edge where a mouse press starts a
		/// resize. Where the right and bottom strips overlap, the last 3x3 pixels form the corner
		/// grip.
		/// </summary>
		private const int MoveBorderSize = 3; // border size for resizing and moving
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		[Browsable(true)]
		public event OnFormMoved FormMoved; // on form moved event
		[Browsable(true)]
		public event OnFormMinimized FormMinimized; // on form minimized event

		/// <summary>
		/// The stored value is returned by Sizeable only while the parent is a Form.
		/// </summary>
		private bool FSizeable = true; // can the form be resized
		private bool FMinimizedBox = true; // does form have minimized button and can it be minimized
		private bool FShowCaption = true; // should skin draw caption text

		private bool IsMoving; // is form moving
		private Point BeginPoint; // point form start to move
		private Point newPoint; // current point when moving form
		private Rectangle rLeftBorder = new Rectangle(); // rectangle to recognize resizing
		private Rectangle rRightBorder = new Rectangle(); // rectangle to recognize resizing
		private Rectangle rTopBorder = new Rectangle(); // rectangle to recognize resizing
		private Rectangle rBottomBorder = new Rectangle(); // rectangle to recognize resizing
		private Rectangle rCaption = new Rectangle(); // rectangle to recognize move
		private Rectangle rClose = new Rectangle(); // rectangle with close button
		private Rectangle rMinimize = new Rectangle(); // rectangle with minimize button
		private Point RectPoint; // point of rectangle to draw while moving or resizing
		/// <summary>
		/// This holds the distance from the pointer to the dragged right or bottom edge, so the
		/// edge keeps its offset from the pointer. For example, Width 519 pressed at X 517 gives 2,
		/// and then X 600 gives width 602.
		/// </summary>
		private Point pCorrection = new Point(0, 0); // correction values for x and y
		private enum ResizeType
		{
			None = 0, // the form is not being resized
			HRight = 1, // form is resized by dragging right border
			HLeft = 2, // form is resixed by dragging left border
			VBottom = 3, // form is resized by dragging bottom border
			VTop = 4, // form is resixed by dragging top border
			All = 5 // form is resized by dragging right-bottom corner
		}
		private ResizeType Resizing; // resizing direction
		private bool close; // close form if true

		/// <summary>
		/// The drawing code indexes this array from 0 to 10, so the palette needs at least 11
		/// entries.
		/// </summary>
		private Color[] Colors = Palette.Colors; // color palette colors
		private int ButtonWidth = 11; // window button width

		public Border()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			base.Dock = DockStyle.Fill;
			// The frame is filled from this palette colour.
			this.BackColor = Colors[7];
			// The region here uses the size before InitializeComponent runs. OnPaint recomputes it
			// on every paint.
			SetRegion(); // default form border layout
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// These styles make the whole frame paint in OnPaint from one off-screen bitmap.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true); // turn off background painting
			SetStyle(ControlStyles.DoubleBuffer, true); // turn on double buffer
		}
		/// <summary>
		/// Draw close window button.
		/// </summary>
		private void DrawButtonClose(Graphics gr, bool down)
		{
			Pen penCross = new Pen(Colors[7]);
			Pen penButton = new Pen(Colors[9]);
			Brush brushButton = new SolidBrush(Colors[2]);
			// The close button sits 5 px in from the right edge. When pressed it is drawn 1 px
			// lower, at y 5 instead of 4.
			int x2 = this.Width - ButtonWidth - 5;
			int y2 = down ? 5 : 4;
			gr.FillRectangle(brushButton, x2, y2, ButtonWidth, ButtonWidth);
			gr.DrawRectangle(penButton, x2 - 1, y2 - 1, ButtonWidth + 1, ButtonWidth + 1);
			int x1 = x2 + 1;
			int y1 = y2 + 1;
			int size = ButtonWidth - 3;
			// The three parallel lines on each diagonal draw a cross about 3 px thick.
			gr.DrawLine(penCross, x1, y1, x1 + size, y1 + size);
			gr.DrawLine(penCross, x1, y1 + 1, x1 + size - 1, y1 + size);
			gr.DrawLine(penCross, x1 + 1, y1, x1 + size, y1 + size - 1);
			gr.DrawLine(penCross, x1, y1 + size, x1 + size, y1);
			gr.DrawLine(penCross, x1, y1 + size - 1, x1 + size - 1, y1);
			gr.DrawLine(penCross, x1 + 1, y1 + size, x1 + size, y1 + 1);
		}
		/// <summary>
		/// Draw minimize window button.
		/// </summary>
		private void DrawButtonMinimize(Graphics gr, bool down)
		{
			Pen penLine = new Pen(Colors[7]);
			Pen penButton = new Pen(Colors[9]);
			Brush brushButton = new SolidBrush(Colors[2]);
			// The minimize button sits one button width plus 8 px further left than the close
			// button: Width - 30 against Width - 16 when ButtonWidth is 11.
			int x2 = this.Width - ButtonWidth * 2 - 8;
			int y2 = down ? 5 : 4;
			gr.FillRectangle(brushButton, x2, y2, ButtonWidth, ButtonWidth);
			gr.DrawRectangle(penButton, x2 - 1, y2 - 1, ButtonWidth + 1, ButtonWidth + 1);
			int x1 = x2 + 1;
			// Here y1 is the line length and offset: ButtonWidth - 3, which is 8 for 11. It draws
			// a 2 px bar near the bottom of the button.
			int y1 = ButtonWidth - 3;
			gr.DrawLine(penLine, x1, y2 + y1, x1 + y1, y2 + y1);
			gr.DrawLine(penLine, x1, y2 + y1 + 1, x1 + y1, y2 + y1 + 1);
		}
		private int CaptionHeight
		{
			get
			{
				return 18;
			}
		}
		private int BorderWidth
		{
			get
			{
				return 7;
			}
		}
		/// <summary>
		/// The two rectangles use the default Alternate fill mode, so the inner one is cut out and
		/// the region is a ring. With a Form parent the top band is CaptionHeight (18) and the
		/// other sides are BorderWidth (7). For 519x191 this leaves a 505x166 hole at (7,18).
		/// </summary>
		private void SetRegion()
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new Rectangle(0, 0, this.Width, this.Height));
			if (Parent is Form)
			{
				path.AddRectangle(new Rectangle(BorderWidth, CaptionHeight, this.Width - BorderWidth * 2, this.Height - CaptionHeight - BorderWidth));
			}
			else
			{
				path.AddRectangle(new Rectangle(BorderWidth, BorderWidth, this.Width - BorderWidth * 2, this.Height - BorderWidth * 2));
			}
			this.Region = new Region(path);
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			// calculate new border, caption, button rectangles
			rLeftBorder = new Rectangle(new Point(0, 0), new Size(MoveBorderSize, this.Height));
			rRightBorder = new Rectangle(new Point(this.Width - MoveBorderSize, 0), new Size(MoveBorderSize, this.Height));
			rTopBorder = new Rectangle(new Point(0, 0), new Size(this.Width, MoveBorderSize));
			rBottomBorder = new Rectangle(new Point(0, this.Height - MoveBorderSize), new Size(this.Width, MoveBorderSize));
			// The caption strip starts at y 3 and is 12 px tall. The close and minimize hit
			// rectangles lie inside it, so they are tested only after a caption hit.
			rCaption = new Rectangle(new Point(3, 3), new Size(this.Width - MoveBorderSize * 2, 12));
			rClose = new Rectangle(this.Width - ButtonWidth - 4, 6, ButtonWidth, ButtonWidth);
			rMinimize = new Rectangle(this.Width - ButtonWidth * 2 - 8, 6, ButtonWidth, ButtonWidth);
			SetRegion();
			Invalidate();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{ 
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "WindowBorder";
			this.Size = new System.Drawing.Size(519, 191);
			this.ResumeLayout(false);
		}
		[Browsable(true)]
		public bool Sizeable
		{
			get
			{
				if (Parent is Form)
					return FSizeable;
				else
					return false;
			}
			set
			{
				FSizeable = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		public bool MinimizedBox
		{
			get
			{
				if (Parent is Form)
					return FMinimizedBox;
				else
					return false;
			}
			set
			{
				FMinimizedBox = value;
				Invalidate();
			}
		}

		[Browsable(true)]
		public bool ShowCaption
		{
			get
			{
				if (Parent is Form)
					return FShowCaption;
				else
					return false;
			}
			set
			{
				FShowCaption = value;
				Invalidate();
			}
		}
		/// <summary>
		/// This always reports false and ignores assignment.
		/// </summary>
		[Browsable(false)]
		public bool TabStop
		{
			get
			{
				return false;
			}
			set
			{
				// do nothing
			}
		}
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				// Any value other than Fill is ignored, so the skin always covers its parent.
				if (value == DockStyle.Fill)
					base.Dock = value;
			}
		}
		/// <summary>
		/// Draw a skin when border is narrow
		/// </summary>
		private void DrawNarrowBorder(Graphics gr)
		{
			// Each step shrinks the rectangle by 1 px per side and draws the next palette shade.
			// Together these produce the bevel.
			Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
			// draw border
			gr.DrawRectangle(new Pen(Colors[10]), rect);
			// draw first light gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[1]), rect);
			// draw light gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[3]), rect);
			// draw dark gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[6]), rect);
			// draw middle title line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[9]), rect);
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[6]), rect);
			// draw dark gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[4]), rect);
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
		}
		/// <summary>
		/// Draw a border.
		/// </summary>
		private void DrawBorder(Graphics gr)
		{
			// The fill is clipped to the ring-shaped Region, so the client hole stays unpainted.
			gr.FillRegion(new SolidBrush(Colors[9]), this.Region);
			Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
			// draw border
			gr.DrawRectangle(new Pen(Colors[10]), rect);
			// draw first light gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[1]), rect);
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[2]), rect);
			rect.Offset(0, 1);
			rect.Height -= 1;
			gr.DrawRectangle(new Pen(Colors[3]), rect);
			// draw light gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[4]), rect);
			rect.Offset(0, 1);
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[5]), rect);
			rect.Offset(0, 1);
			gr.DrawRectangle(new Pen(Colors[6]), rect);
			// draw dark gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[7]), rect);
			rect.Offset(0, 1);
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[8]), rect);
			rect.Offset(0, 1);
			gr.DrawRectangle(new Pen(Colors[9]), rect);
			// draw middle title line
			rect.Offset(1, 4);
			rect.Width -= 2;
			rect.Height -= 5;
			gr.DrawRectangle(new Pen(Colors[8]), rect);
			rect.Offset(0, 1);
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[7]), rect);
			rect.Offset(0, 1);
			gr.DrawRectangle(new Pen(Colors[6]), rect);
			// draw dark gray line
			rect.Offset(1, 1);
			rect.Width -= 2;
			rect.Height -= 2;
			gr.DrawRectangle(new Pen(Colors[5]), rect);
			rect.Offset(0, 1);
			rect.Height -= 1;
			gr.DrawRectangle(new Pen(Colors[4]), rect);
			if (Parent is Form)
			{
				if (ShowCaption)
				{
					Form f = Parent as Form;
					// The title is inset 20 px on each side, leaving room for the buttons, and is
					// aligned to the bottom of the caption band.
					Rectangle titleRect = new Rectangle(20, 2, this.Width - 40, CaptionHeight - 2);
					StringFormat format = new StringFormat();
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Far;
					gr.DrawString(f.Text, this.Font, new SolidBrush(Palette.CaptionColor), titleRect, format);
				}
				if (Sizeable)
				{
					// These four diagonal lines form the resize grip in the bottom-right corner.
					// They are drawn only while resizing is allowed.
					Pen pOrange = new Pen(Colors[2]);
					gr.DrawLine(pOrange, this.Width - 6, this.Height - 2, this.Width - 2, this.Height - 6);
					gr.DrawLine(pOrange, this.Width - 7, this.Height - 2, this.Width - 2, this.Height - 7);
					gr.DrawLine(pOrange, this.Width - 10, this.Height - 2, this.Width - 2, this.Height - 10);
					gr.DrawLine(pOrange, this.Width - 11, this.Height - 2, this.Width - 2, this.Height - 11);
				}
				// The close flag draws the close button pressed between a press on it and the
				// release.
				DrawButtonClose(gr, close);
				if (MinimizedBox)
					DrawButtonMinimize(gr, false);
			}
		}
		/// <summary>
		/// Mono cannot cut the hole out of a child window's Region, so there the frame would cover
		/// the control it frames; under Mono it is shown on forms only, and lies under every other
		/// control of its form, also those the form adds after it.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Type.GetType("Mono.Runtime") != null)
			{
				Visible = Parent is Form;
				if (Parent is Form)
				{
					SendToBack();
					Parent.ControlAdded += OnFormControlAdded;
				}
			}
		}
		private void OnFormControlAdded(object sender, ControlEventArgs e)
		{
			if (sender == Parent)
				SendToBack();
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// The Region is rebuilt on each paint, because the inset depends on whether the parent
			// is a Form.
			SetRegion();
			Bitmap MyBitmap = new Bitmap(Width, Height);
			Graphics gr = Graphics.FromImage(MyBitmap);
			if (Parent is Form)
			{
				DrawBorder(gr);
			}
			else
			{
				DrawNarrowBorder(gr);
			}
			// The bitmap is copied in one call, so the frame appears without flicker.
			e.Graphics.DrawImage(MyBitmap, new Point(0, 0));
			gr.Dispose();
			MyBitmap.Dispose();
		}
		/// <summary>
		/// Mouse down event to resize form or close, minimize, move form.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (this.IsDisposed)
				return;
			if (Parent is Form)
			{
				if (rCaption.Contains(e.X, e.Y)) // if on caption
				{
					close = false; // do not close form
					// The form closes only on release, and only if the pointer is still on the
					// button. Here the button is just drawn pressed.
					if (rClose.Contains(e.Location)) // if on close button then close
					{
						close = true; // close form on mouse up try
						Invalidate();
						return;
					}
					if (MinimizedBox && rMinimize.Contains(e.Location)) // if on minimize button then minimize
					{
						(Parent as Form).WindowState = FormWindowState.Minimized;
						if (FormMinimized != null)
							FormMinimized(new EventArgs());
						return;
					}
					// DrawReversibleFrame inverts screen pixels, so drawing the same rectangle
					// again erases it. Every outline drawn here must be drawn once more at the
					// same place before it changes.
					IsMoving = true; // start moving
					if (!IsDisposed)
						RectPoint = this.PointToScreen(new Point(this.Left, this.Top));
					BeginPoint = new Point(e.X, e.Y);
					// X and Y are zero at this point, so the first outline is drawn at the
					// starting position.
					int X = e.X - BeginPoint.X;
					int Y = e.Y - BeginPoint.Y;
					newPoint = RectPoint;
					newPoint.Offset(X, Y);
					if (Parent is Form)
						ControlPaint.DrawReversibleFrame(new Rectangle(RectPoint, Parent.Size), Color.Black, FrameStyle.Dashed);
				}
				if (Sizeable)
				{
					// The corner is tested first, because it lies inside both the right and the
					// bottom strips.
					if (rRightBorder.Contains(e.X, e.Y) && rBottomBorder.Contains(e.X, e.Y))
					{
						Resizing = ResizeType.All;
						pCorrection.Y = Height - e.Y;
						pCorrection.X = Width - e.X;
					}
					else
					{
						if (rRightBorder.Contains(e.X, e.Y)) // resize width
						{
							Resizing = ResizeType.HRight;
							pCorrection.X = Width - e.X;
						}
						else
						{
							if (rLeftBorder.Contains(e.X, e.Y)) // resize width and left form coordinate
							{
								Resizing = ResizeType.HLeft;
							}
							else
							{
								if (rTopBorder.Contains(e.X, e.Y)) // resize form height and top form coordinate
								{
									Resizing = ResizeType.VTop;
								}
								else
								{
									if (rBottomBorder.Contains(e.X, e.Y))
									{
										// resize form height
										Resizing = ResizeType.VBottom;
										pCorrection.Y = Height - e.Y;
									}
									else
									{
										Resizing = ResizeType.None;
									}
								}
							}
						}
					}
					switch(Resizing)
					{
						case ResizeType.HRight:
						case ResizeType.VBottom:
						case ResizeType.All:
							newSize = Size;
							RectPoint = PointToScreen(new Point(Left, Top));
							break;
						case ResizeType.HLeft:
						case ResizeType.VTop:
							// For left and top drags the outline is anchored at the bottom-right
							// corner and given a negative size, so it grows up or left as the
							// pointer moves.
							RectPoint = PointToScreen(new Point(Left + Width, Top + Height));
							newSize = new Size(-Size.Width, -Size.Height);
							break;
					}
					if (Resizing != ResizeType.None)
						ControlPaint.DrawReversibleFrame(new Rectangle(RectPoint, newSize), Color.Black, FrameStyle.Dashed);
				}
			}
			base.OnMouseDown (e);
		}
		private Size newSize = Size.Empty; // size of new window
		/// <summary>
		/// If form is moved or resized then move cursor or resize.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.IsDisposed)
				return;
			if (IsMoving)
			{
				// The previous outline is erased before the new one is drawn.
				ControlPaint.DrawReversibleFrame(new Rectangle(newPoint, Parent.Size), Color.Black, FrameStyle.Dashed);
				int X = e.X - BeginPoint.X;
				int Y = e.Y - BeginPoint.Y;
				newPoint = RectPoint;
				newPoint.Offset(X, Y);
				ControlPaint.DrawReversibleFrame(new Rectangle(newPoint, Parent.Size), Color.Black, FrameStyle.Dashed);
			}
			if (Resizing != ResizeType.None)
			{
				// This erases the outline drawn by the last mouse event before newSize changes.
				ControlPaint.DrawReversibleFrame(new Rectangle(RectPoint, newSize), Color.Black, FrameStyle.Dashed);
				switch (Resizing)
				{
					case ResizeType.All:
						// The minimum-size check compares pointer coordinates with MinimumSize,
						// not the resulting size. A move past the limit leaves newSize unchanged.
						if (e.X > Parent.MinimumSize.Width && e.Y > Parent.MinimumSize.Height)
							newSize = new Size(e.X + pCorrection.X, e.Y + pCorrection.Y);
						break;
					case ResizeType.VBottom:
						if (e.Y > Parent.MinimumSize.Height)
							newSize = new Size(this.Width, e.Y + pCorrection.Y);
						break;
					case ResizeType.HRight:
						if (e.X > Parent.MinimumSize.Width)
							newSize = new Size(e.X + pCorrection.X, this.Height);
						break;
					case ResizeType.HLeft:
						// Width - e.X is the width the form would have. The size stays negative to
						// match the bottom-right anchor.
						if (Width - e.X > Parent.MinimumSize.Width)
							newSize = new Size(-Width + e.X, -Height);
						break;
					case ResizeType.VTop:
						if (Height - e.Y > Parent.MinimumSize.Height)
							newSize = new Size(-this.Width, -Height + e.Y);
						break;
					default:
						newSize = Size.Empty;
						break;
				}
				ControlPaint.DrawReversibleFrame(new Rectangle(RectPoint, newSize), Color.Black, FrameStyle.Dashed);
			}
			else
			{
				if (!IsMoving && Sizeable)
				{
					// The cursor shapes follow the same priority as the hit tests in OnMouseDown:
					// corner, then the sides, then the top and bottom.
					if (rRightBorder.Contains(e.X, e.Y) && rBottomBorder.Contains(e.X, e.Y))
					{
						Cursor = Cursors.SizeNWSE;
					}
					else
					{
						if (rLeftBorder.Contains(e.X, e.Y) || rRightBorder.Contains(e.X, e.Y))
						{
							Cursor = Cursors.SizeWE;
						}
						else
						{
							if (rTopBorder.Contains(e.X, e.Y) || rBottomBorder.Contains(e.X, e.Y))
							{
								Cursor = Cursors.SizeNS;
							}
							else
							{
								Cursor = Cursors.Default;
							}
						}
					}
				}
				else
				{
					if (!IsMoving)
						Cursor = Cursors.Default;
				}
			}
			base.OnMouseMove (e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.IsDisposed)
				return;
			// The correction applies only to the drag that just ended.
			pCorrection.X = 0;
			pCorrection.Y = 0;
			// if mouse up on close button then close window else do not close
			if (close)
			{
				// Releasing outside the close button cancels the close and redraws the button as
				// unpressed.
				if (close && rClose.Contains(e.Location))
				{
					close = false;
					(Parent as Form).Hide();
					(Parent as Form).Close();
					return;
				}
				close = false;
				Invalidate();
			}
			if (Parent is Form && Resizing != ResizeType.None) // resize the form
			{
				// The last outline is erased before the parent's bounds change. Otherwise an
				// inverted frame would remain on screen.
				ControlPaint.DrawReversibleFrame(new Rectangle(RectPoint, newSize), Color.Black, FrameStyle.Dashed);
				switch (Resizing)
				{
					case ResizeType.HRight:
					case ResizeType.VBottom:
					case ResizeType.All:
						// A negative size here means the drag crossed the anchor. The origin is
						// shifted and the size is made positive.
						if (newSize.Width < 0)
						{
							Parent.Left += newSize.Width;
							newSize.Width = -newSize.Width;
						}
						if (newSize.Height < 0)
						{
							Parent.Top += newSize.Height;
							newSize.Height = -newSize.Height;
						}
						Parent.Size = newSize;
						break;
					case ResizeType.HLeft:
						// RectPoint is the bottom-right anchor, so adding the negative width gives
						// the new left edge.
						Parent.Left = RectPoint.X + newSize.Width;
						Parent.Size = new Size(-newSize.Width, -newSize.Height);
						break;
					case ResizeType.VTop:
						Parent.Top = RectPoint.Y + newSize.Height;
						Parent.Size = new Size(-newSize.Width, -newSize.Height);
						break;
				}
			}
			if (Parent is Form && IsMoving) // move the form
			{
				// MoveFrom is captured before the parent moves, so handlers receive both the old
				// and the new position.
				MoveFormEventArgs mfea = new MoveFormEventArgs();
				mfea.MoveFrom.X = Parent.Left;
				mfea.MoveFrom.Y = Parent.Top;
				ControlPaint.DrawReversibleFrame(new Rectangle(newPoint, Parent.Size), Color.Black, FrameStyle.Dashed);
				int X = e.X - BeginPoint.X;
				int Y = e.Y - BeginPoint.Y;
				Parent.Left += X;
				Parent.Top += Y;
				mfea.MoveTo.X = Parent.Left;
				mfea.MoveTo.Y = Parent.Top;
				if (FormMoved != null)
					FormMoved(mfea);
			}
			// The drag state is cleared on every release, including after a close was cancelled.
			IsMoving = false;
			Resizing = ResizeType.None;
			base.OnMouseUp(e);
			Invalidate();
		}
		/// <summary>
		/// Form skinning is done here.
		/// </summary>
		protected override void OnCreateControl ()
		{
			// these settings are done after load properties for form
			if (Parent is Form)
			{
				// Rebuilding the colour from R, G and B drops the alpha channel, so the form
				// always gets an opaque colour.
				Parent.BackColor = Color.FromArgb(Palette.BackColor.R, Palette.BackColor.G, Palette.BackColor.B);
				Parent.ForeColor = Color.FromArgb(Palette.ForeColor.R, Palette.ForeColor.G, Palette.ForeColor.B);
				(Parent as Form).FormBorderStyle = FormBorderStyle.None;
			}
			base.OnCreateControl ();
		}
	}
}
