using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;


using System.Drawing.Imaging;



namespace WindowSkin {
	/// <summary>
	/// Summary description for CheckBox.
	/// </summary>
	[DefaultProperty("Checked"), DefaultEvent("CheckedChanged")]
	public class CheckBox : System.Windows.Forms.UserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Prive 

		private string FText = "";
		private CheckState state;

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			// 
			// CheckBox
			// 
			this.SuspendLayout();
			// 
			// CheckBox
			// 
			this.Name = "CheckBox";
			this.Size = new System.Drawing.Size(120, 15);
			this.ResumeLayout(false);

		}
		#endregion

		public CheckBox() {
			// InitializeComponent runs after this and sets the size again to 120x15, so that size
			// wins.
			this.Size = new Size(120, 17);
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Must appear after InitializeComponent() call.
			SetStyle(ControlStyles.Selectable, true);
		}

		/// <summary>
		/// Each frame is drawn into an off-screen bitmap first and then copied to the screen in one
		/// call.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e){
			Bitmap bitmap = new Bitmap(this.Width, this.Height);
			Graphics gr = Graphics.FromImage(bitmap);
			DrawBox(gr);
			DrawText(gr);
			e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
			gr.Dispose();
			bitmap.Dispose();
		}


		private void DrawBox(Graphics graphics){
			// This centres a 13-pixel-tall box vertically. For example, a height of 17 gives a top
			// of 2.
			int top = (Size.Height - 13) / 2;
			if(Enabled){
				if(Checked){
					graphics.DrawImageUnscaled(CheckBoxPainter.Checked, 0, top);
				} else {
					graphics.DrawImageUnscaled(CheckBoxPainter.Unchecked, 0, top);
				}
			} else {
				if(Checked){
					graphics.DrawImageUnscaled(CheckBoxPainter.CheckedDisabled, 0, top);
				} else {
					graphics.DrawImageUnscaled(CheckBoxPainter.UncheckedDisabled, 0, top);
				}
			}
		}

		private void DrawText(Graphics graphics){

			// The text starts 2 pixels to the right of the 13-pixel box column, so x = 15.
			int left = 13 + 2;
			int top = 0;
			int width = this.Width - 2;
			int height = this.Height - 2;

			SizeF sz = graphics.MeasureString(Text, this.Font);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Near;

			RectangleF r = new RectangleF(left, top, width, height);


			string text = FText;
			Font f = this.Font;



			// With no text, only the box is drawn.
			if(text == null || text == string.Empty){
				sf.Dispose();
				return;
			}

			Brush brush = null;
			if(this.Enabled){
				brush = new SolidBrush(Palette.ForeColor);
			} else {
				brush = new SolidBrush(Palette.DisabledForeColor);
			}
			graphics.DrawString(text, f, brush, r, sf);
			brush.Dispose();
			sf.Dispose();
		}

		/// <summary>
		/// Width is 13 for the box, plus the text width, plus 6 of padding. Height is the text
		/// height plus 2, but never below 15. For example, text measuring 50x13 gives a size of
		/// 69x15. This does nothing unless AutoSize is on.
		/// </summary>
		private void SetAutoSize(){
			if(!AutoSize) return;
			SizeF r;
			using(Bitmap bitmap = new Bitmap(10, 10))
			using(Graphics graphics = Graphics.FromImage(bitmap))
				r = graphics.MeasureString(Text, this.Font);
			r.Height = Math.Max(15, r.Height + 2);
			r.Width = 13 + r.Width + 6;
			Size = r.ToSize();
			return;
		}

		#endregion


		#region Public Properties


		public override bool AutoSize {
			get{
				return base.AutoSize;
			}
			set{
				// Turning AutoSize on resizes the control to its current text straight away.
				base.AutoSize = value;
				SetAutoSize();
			}
		}


		/// <summary>
		/// Gets or sets whether the control is checked.
		/// </summary>
		/// <value>
		/// <b>true</b> if the control is checked, <b>false</b> otherwise. The
		/// default is <b>false</b>.
		/// </value>
		[Bindable(true), DefaultValue(false), RefreshProperties(RefreshProperties.All)]
		public bool Checked {
			get { 
				// Indeterminate also counts as checked here.
				return CheckState != CheckState.Unchecked;
			}
			
			set {
				if(value) CheckState = CheckState.Checked;
				else CheckState = CheckState.Unchecked;
			}
		}



		/// <summary>
		/// Gets or sets the caption of the control.
		/// </summary>
		/// <value>
		/// A <see cref="String"/> representing the caption of the control.
		/// </value>
		[Browsable(true), 
		DefaultValue(""), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Bindable(true)]
		public string Text{
			get{
				return FText;
			}
			set{
				FText = value;
				// The size is recomputed before repainting, so the new text is drawn at the new
				// size.
				SetAutoSize();
				this.Invalidate();
			}
		}

		#endregion

		#region Public Events

		public event EventHandler CheckedChanged;

		/// <summary>
		/// Occurs when the value of the <see cref="CheckState"/>
		/// property changes.
		/// </summary>
		public event EventHandler CheckStateChanged;



		#endregion

		#region Protected Properties

		/// <summary>
		/// Gets the default size of the control.
		/// </summary>
		/// <value>
		/// The default size of the control.
		/// </value>
		protected override Size DefaultSize{
			get { 
				return new Size(104, 24);
			}
		} 
		#endregion

		#region Protected Methods

		/// <summary>
		/// Raises the <see cref="CheckedChanged"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnCheckedChanged(EventArgs e) {
			if (CheckedChanged != null) CheckedChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="CheckStateChanged"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnCheckStateChanged(EventArgs e) {
			if (CheckStateChanged != null) CheckStateChanged(this, e);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the state of the control.
		/// </summary>
		/// <value>
		/// One of the <see cref="CheckState"/> values.
		/// </value>
		[Bindable(true), Browsable(false), DefaultValue(CheckState.Unchecked), RefreshProperties(RefreshProperties.All)]
		public CheckState CheckState{
			get { 
				return state;
			}
			set{
				// Setting the same state again raises no events.
				if (state != value){
					bool wasChecked = state != CheckState.Unchecked;
					state = value;
					bool isChecked = state != CheckState.Unchecked;
					Invalidate();
					// CheckedChanged fires only when the state crosses to or from Unchecked. A
					// change between Checked and Indeterminate raises only CheckStateChanged. When
					// both fire, CheckedChanged comes first.
					if (wasChecked != isChecked){
						OnCheckedChanged(EventArgs.Empty);
					}
					OnCheckStateChanged(EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Protected features

		/// <summary>
		/// Raises the <see cref="Control.Click"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected override void OnClick(EventArgs e) {
			// A click toggles on Unchecked only, so Indeterminate goes to Unchecked.
			CheckState = (state == CheckState.Unchecked) ? CheckState.Checked : CheckState.Unchecked;
			base.OnClick(e);
		}

		/// <summary>
		/// Raises the <see cref="Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// Raises the <see cref="Control.MouseDown"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/> that contains the event data.
		/// </param>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Raises the <see cref="Control.MouseUp"/> event.
		/// </summary>
		/// <param name="mevent">
		/// A <see cref="MouseEventArgs"/> that contains the event data.
		/// </param>
		protected override void OnMouseUp(MouseEventArgs mevent) {
			base.OnMouseUp(mevent);
		}

		/// <summary>
		/// Raises the <see cref="Control.KeyDown"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="KeyEventArgs"/> that contains the event data.
		/// </param>
		protected override void OnKeyDown(KeyEventArgs e) {
			// Space key behavior
			if ((e.KeyData == Keys.Return) || (e.KeyData == Keys.Space)){
				// Enter and Space act as a click only while the control is enabled, and they are
				// marked handled only then.
				if (Enabled){
					OnClick(EventArgs.Empty);					
					e.Handled = true;
				}
			}

			// Everything else
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Processes a mnemonic character.
		/// </summary>
		/// <param name="charCode">
		/// The mnemonic character
		/// </param>
		/// <returns>
		/// <b>true</b> if the character was processed as a mnemonic by the control;
		/// otherwise, <b>false</b>.
		/// </returns>
		protected override bool ProcessMnemonic(char charCode) {
			// A mnemonic toggles the box only if the control can take focus.
			if (Control.IsMnemonic(charCode, Text) && CanSelect){
				OnClick(EventArgs.Empty);
				return true;
			}
			return	false;
		}
		#endregion

		public override string ToString(){
			// The output is "1" for both Checked and Indeterminate.
			return base.ToString() + ", CheckState: " + (state == CheckState.Unchecked ? "0" : "1");
		}
	}
}
