/*
 * A skinned push button that paints itself from two cached bitmaps, a raised face and a pressed
 * face, each with the optional image already drawn in. Every size change rebuilds both faces
 * through CreateBitmaps, and OnPaint depends on them existing. OnPaint picks the pressed face
 * while a press is held (IsDown) or a radio-style toggle is latched (FDown), and otherwise the
 * raised face. The caption is drawn over the face on each paint with a StringFormat that TextAlign
 * keeps in step. Keyboard, PerformClick and left-button clicks copy DialogResult to a parent Form.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace WindowSkin
{
	[DefaultEvent("Click")]
	public class Button : System.Windows.Forms.UserControl, IButtonControl
	{ 	
		/// <summary>
		/// A static initializer, so the array reference is read once when the class is first used
		/// and is then shared by every button.
		/// </summary>
		private static Color[] Colors = Palette.Colors;

		#region Constructors and destructors
		public Button()
		{
			// FStringFormat starts as Near/Near, so going through the setter here makes it
			// Center/Center to match FTextAlign before any paint.
			this.TextAlign = ContentAlignment.MiddleCenter;
			// Changing Height raises OnSizeChanged, which builds the face bitmaps.
			this.Height = 23;
			this.ForeColor = Colors[1];
			this.BackColor = Colors[7];
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// With UserPaint, AllPaintingInWmPaint and DoubleBuffer, OnPaint draws the whole
			// control with no separate background erase. Selectable lets the button take focus,
			// which the key handling and the focused caption colour rely on.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.Selectable, true);

		   
		}
		#endregion


		#region Private fields
		/// <summary>
		/// Both faces match the control's size when built, and this class disposes them on rebuild
		/// and in Dispose.
		/// </summary>
		private Bitmap bmpEnabled;
		private Bitmap bmpDown;
		/// <summary>
		/// True from a mouse press until the next mouse or key release; it gives the pressed look
		/// only while held.
		/// </summary>
		private bool IsDown;
		/// <summary>
		/// The latched state in RadioButton mode, toggled by each mouse press.
		/// </summary>
		private bool FDown = false;
		private bool FRadioButton = false;
		private DialogResult FDialogResult;
		/// <summary>
		/// Set by NotifyDefault, which a container form calls to make this button its default or to
		/// drop it.
		/// </summary>
		private bool IsDefault = false;
		private Image FImage;

		private ContentAlignment FImageAlign	= ContentAlignment.MiddleLeft;
		/// <summary>
		/// One StringFormat shared by every caption draw; only the TextAlign setter changes it.
		/// </summary>
		private StringFormat FStringFormat		= new StringFormat();
		private ContentAlignment FTextAlign 	= ContentAlignment.MiddleCenter;
		#endregion


		#region Public properties
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Bindable(true)]
		public override string Text
		{
			set 
			{ 
				base.Text = value; 
				// The caption is not baked into the face bitmaps, so a repaint is enough.
				this.Invalidate();
			}
			get { return base.Text; }
		}

		[Browsable(true)]
		public Image Image
		{
			set 
			{ 
				// Only a repaint runs here, but the image sits inside the cached faces, so the
				// faces show whatever image was set when CreateBitmaps last ran.
				this.FImage = value; 
				this.Invalidate();
			}
			get { return this.FImage;}
		}

		[Browsable(true)]
		public ContentAlignment ImageAlign
		{
			set { this.FImageAlign = value; this.Invalidate();}
			get { return this.FImageAlign;}
		}

		[Browsable(true)]
		public ContentAlignment TextAlign
		{
			get { return this.FTextAlign;}
			set 
			{ 
				this.FTextAlign = value;
				// The horizontal part maps to Alignment and the vertical part to LineAlignment;
				// for example, BottomLeft gives Near and Far. A value outside these nine leaves
				// the format as it was.
				switch(this.FTextAlign)
				{
					case ContentAlignment.BottomCenter:
						this.FStringFormat.Alignment = StringAlignment.Center;
						this.FStringFormat.LineAlignment	= StringAlignment.Far;
						break;
					case ContentAlignment.BottomLeft:
						this.FStringFormat.Alignment = StringAlignment.Near;
						this.FStringFormat.LineAlignment	= StringAlignment.Far;
						break;
					case ContentAlignment.BottomRight:
						this.FStringFormat.Alignment = StringAlignment.Far;
						this.FStringFormat.LineAlignment	= StringAlignment.Far;
						break;
					case ContentAlignment.MiddleCenter:
						this.FStringFormat.Alignment = StringAlignment.Center;
						this.FStringFormat.LineAlignment	= StringAlignment.Center;
						break;
					case ContentAlignment.MiddleLeft:
						this.FStringFormat.Alignment = StringAlignment.Near;
						this.FStringFormat.LineAlignment	= StringAlignment.Center;
						break;
					case ContentAlignment.MiddleRight:
						this.FStringFormat.Alignment = StringAlignment.Far;
						this.FStringFormat.LineAlignment	= StringAlignment.Center;
						break;
					case ContentAlignment.TopCenter:
						this.FStringFormat.Alignment = StringAlignment.Center;
						this.FStringFormat.LineAlignment	= StringAlignment.Near;
						break;
					case ContentAlignment.TopLeft:
						this.FStringFormat.Alignment = StringAlignment.Near;
						this.FStringFormat.LineAlignment	= StringAlignment.Near;
						break;
					case ContentAlignment.TopRight:
						this.FStringFormat.Alignment = StringAlignment.Far;
						this.FStringFormat.LineAlignment	= StringAlignment.Near;
						break;
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// When false, OnKeyDown and OnKeyUp return before calling base, so no key click happens
		/// and the KeyDown and KeyUp events are not raised.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		public bool AllowKeyProcessing = true;

		[Browsable(true)]
		public bool RadioButton
		{
			get { return this.FRadioButton; }
			set
			{
				this.FRadioButton = value;
				this.Invalidate();
			}
		}

		[Browsable(true)]
		public bool Down
		{
			get { return this.FDown; }
			set
			{
				// The value latches only in RadioButton mode; otherwise any assignment stores
				// false and does not repaint.
				if(this.RadioButton)
				{
					this.FDown = value;
					this.Invalidate();
				}
				else
					this.FDown = false;
			}
		}

		[Browsable(true)]
		public new bool TabStop
		{
			get { return base.TabStop;}
			set { base.TabStop = value; }
		}
		#endregion
		
		#region On-event methods
		/// <summary>
		/// The faces are rebuilt at the new size before the repaint that uses them.
		/// </summary>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged (e);
			CreateBitmaps();
			this.Invalidate();
		}

		private void CreateBitmaps()
		{
			// The faces of the previous size are let go first.
			if(bmpEnabled != null) bmpEnabled.Dispose();
			if(bmpDown != null) bmpDown.Dispose();
			// Enabled button
			bmpEnabled = new Bitmap(this.Width, this.Height);
			// The returned Graphics targets the new bitmap and is disposed after the image is
			// drawn.
			Graphics gr = ControlPainter.DrawButtonUp(bmpEnabled);
			// The image area is inset by 3 pixels on each side; a 75x23 button gives (3,3,69,17).
			Rectangle rect = new Rectangle(3, 3, this.Width-6, this.Height-6);
			this.DrawImage(gr, rect);
			gr.Dispose();
			// Disabled button
			// nothing to do, it's simply a copy

			// Down button
			bmpDown = new Bitmap(this.Width, this.Height);
			gr = ControlPainter.DrawButtonDown(bmpDown);
			rect = new Rectangle(3, 3, this.Width-6, this.Height-6);
			// On the pressed face the image moves one pixel right and down, which gives the press
			// effect.
			rect.Offset(1, 1);
			this.DrawImage(gr, rect);
			gr.Dispose();
		}

		/// <summary>
		/// xDiff and yDiff are half the free space: the centre uses one share and the far edge uses
		/// two. For a 69x17 rect at (3,3) and a 16x16 image, xDiff is 26 and yDiff is 0, so
		/// MiddleCenter gives (29,3) and MiddleRight gives (55,3). Integer division can leave the
		/// far edge one pixel short. An image larger than rect gives negative diffs and spills up
		/// and left.
		/// </summary>
		protected void DrawImage(Graphics gr, Rectangle rect)
		{
			if(this.FImage == null) return;

			Point point = new Point(rect.Left, rect.Top);
			int xDiff = (rect.Width-FImage.Width) / 2;
			int yDiff = (rect.Height-FImage.Height) / 2;

			switch(this.FImageAlign)
			{
				case ContentAlignment.BottomCenter:
					point = new Point(rect.Left + xDiff, rect.Top + yDiff * 2);
					break;
				case ContentAlignment.BottomLeft:
					point = new Point(rect.Left, rect.Top + yDiff * 2);
					break;
				case ContentAlignment.BottomRight:
					point = new Point(rect.Left + xDiff * 2, rect.Top + yDiff * 2);
					break;
				case ContentAlignment.MiddleCenter:
					point = new Point(rect.Left + xDiff, rect.Top + yDiff);
					break;
				case ContentAlignment.MiddleLeft:
					point = new Point(rect.Left, rect.Top + yDiff);
					break;
				case ContentAlignment.MiddleRight:
					point = new Point(rect.Left + xDiff * 2, rect.Top + yDiff);
					break;
				case ContentAlignment.TopCenter:
					point = new Point(rect.Left + xDiff, rect.Top );
					break;
				case ContentAlignment.TopLeft:
					point = new Point(rect.Left, rect.Top );
					break;
				case ContentAlignment.TopRight:
					point = new Point(rect.Left + xDiff * 2, rect.Top);
					break;
			}
			// The image is drawn at its own size and is never scaled to rect.
			gr.DrawImage(this.FImage, point.X, point.Y, this.FImage.Width, this.FImage.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect;

			// draw buttons
			if(!this.Enabled)
			{
				// The disabled state reuses the raised face and only changes the caption colour.
				e.Graphics.DrawImageUnscaled(this.bmpEnabled, 0, 0);
				rect = new Rectangle(4, 4, this.bmpEnabled.Width-6, this.bmpEnabled.Height-6);
				using(SolidBrush brush = new SolidBrush(Palette.DisabledCaptionColor)) e.Graphics.DrawString(this.Text, this.Font, brush, rect, this.FStringFormat);
				return;
			}
			// Either a held press or a latched radio toggle shows the pressed face.
			if(this.IsDown || this.FDown)
			{
				e.Graphics.DrawImage(this.bmpDown, 0, 0, this.bmpEnabled.Width, this.bmpEnabled.Height);
				// The caption box starts at (4,4), one pixel further than the normal (3,3), so the
				// text moves with the pressed image.
				rect = new Rectangle(4, 4, this.Width-6, this.Height-6);
				using(SolidBrush brush = new SolidBrush(Palette.CaptionColor)) e.Graphics.DrawString(this.Text, this.Font, brush, rect, this.FStringFormat);
				return;
			}
			Rectangle myRect = new Rectangle(3, 3, this.Width-6, this.Height-6);
		
			e.Graphics.DrawImage(bmpEnabled, 0, 0, bmpEnabled.Width, bmpEnabled.Height);
			
			// A focused button draws its caption in ActiveCaptionColor; OnGotFocus and OnLostFocus
			// repaint to switch colours.
			if(this.Focused)
				using(SolidBrush brush = new SolidBrush(Palette.ActiveCaptionColor)) e.Graphics.DrawString(this.Text, this.Font, brush, myRect, this.FStringFormat);
			else
				using(SolidBrush brush = new SolidBrush(Palette.CaptionColor)) e.Graphics.DrawString(this.Text, this.Font, brush, myRect, this.FStringFormat);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(!this.AllowKeyProcessing) return;

			// KeyData includes modifiers, so Shift+Space or Ctrl+Return do not count as a click.
			if(e.KeyData == Keys.Return || e.KeyData == Keys.Space)
			{
				if(this.Enabled) 
				{
					// EventArgs.Empty is not a MouseEventArgs, so OnClick treats this as a
					// keyboard click and sets the form's result.
					OnClick(EventArgs.Empty);
					e.Handled = true;
				}
			}
			base.OnKeyDown (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.IsDown = true;
			// Each press flips the toggle, so a second press releases it.
			if(this.RadioButton) this.FDown = !this.FDown;
			this.Invalidate();
			base.OnMouseDown (e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(!this.AllowKeyProcessing) return;

			// A key release also ends a held mouse press.
			this.IsDown = false;
			base.OnKeyUp (e);
		}
		
		/// <summary>
		/// Keyboard, PerformClick and left-button clicks set the result here. A left-button release
		/// over the button also sets it in OnMouseUp, so a mouse click can assign it twice with the
		/// same value.
		/// </summary>
		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick (e);

			MouseEventArgs mouse = e as MouseEventArgs;
			// Click handlers run in base.OnClick before the form's result is set. A right-button
			// click arrives as MouseEventArgs with another button and is skipped.
			if(this.DialogResult != DialogResult.None && this.Parent is Form
				&& (mouse == null || mouse.Button == MouseButtons.Left))
				(this.Parent as Form).DialogResult = this.DialogResult;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Cleared for every mouse button, including releases outside the control.
			this.IsDown = false;

			// Only a release that completes a click sets the result: left button, over the button.
			if(this.Parent is Form && this.DialogResult != DialogResult.None
				&& e.Button == MouseButtons.Left && this.ClientRectangle.Contains(e.Location))
				(this.Parent as Form).DialogResult = this.DialogResult;
			this.Invalidate();
			base.OnMouseUp (e);
		}

		protected override void OnCreateControl()
		{
			// Each button repaints its direct parent Form's background in the palette colour when
			// the button is created.
			if(this.Parent is Form)
				this.Parent.BackColor = Palette.BackColor;
			base.OnCreateControl ();
		}
		
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			this.Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			this.Invalidate();
		}

		#endregion

		#region IButtonControl Members

		/// <summary>
		/// A plain stored value; OnClick and OnMouseUp push it to the parent Form unless it is
		/// None.
		/// </summary>
		public DialogResult DialogResult
		{
			get
			{
				return this.FDialogResult;
			}
			set
			{
				this.FDialogResult = value;
			}
		}

		public void NotifyDefault(bool value)
		{
			if (this.IsDefault != value) this.IsDefault = value;
		}

		public void PerformClick()
		{
			// CanSelect is false for a disabled or hidden button, so the call then does nothing.
			if(this.CanSelect) OnClick(EventArgs.Empty);
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The face bitmaps are released only on an explicit dispose, together with the
			// components container.
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				if(bmpEnabled != null) bmpEnabled.Dispose();
				if(bmpDown != null) bmpDown.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Button
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Button";
			this.Size = new System.Drawing.Size(75, 23);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
