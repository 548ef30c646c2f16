/*
 * Shows a scrolling, owner-drawn list of objects, painting each as one row of ItemHeight pixels
 * from the text of its ToString, starting at index ViewFrom. Mouse clicks, the wheel and the arrow
 * keys all move the selection through the SelectedIndex setter, which clamps the index, scrolls
 * ViewFrom to keep it visible, raises OnSelectedIndexChanged and repaints. The list operations and
 * resizing keep the scroll bar in step through UpdateScrollBar. Row painting goes through
 * DrawItem, which builds an ObjectListItemArgs and lets an OnDrawItemText handler or an override
 * replace the default text drawing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

namespace WindowSkin {
	#region Argument classes
	/// <summary>
	/// Carries what is needed to paint one row; DrawItem disposes its brushes and StringFormat once
	/// the row is drawn, so handlers must not keep them.
	/// </summary>
	public class ObjectListItemArgs {

		#region Public fields

		public Graphics Graphics;
		public object Item;
		public Rectangle Bounds;
		public int ItemIndex;
		public Brush BackgroundBrush;
		public Brush TextBrush;
		public StringFormat StringFormat = new StringFormat();

		#endregion

		#region Constuctor
		public ObjectListItemArgs(Graphics graphics, object item, Rectangle bounds, int itemIndex,
			Brush backBrush, Brush textBrush){

			StringFormat.Alignment = StringAlignment.Near;
			StringFormat.LineAlignment = StringAlignment.Center;

			Graphics = graphics;
			Item = item;
			Bounds = bounds;
			ItemIndex = itemIndex;
			BackgroundBrush = backBrush;
			TextBrush = textBrush;
		}
		#endregion
	}
	#endregion

	/// <summary>
	/// Summary description for ObjectList.
	/// </summary>
	[DefaultEvent("OnSelectedIndexChanged")]
	public class ObjectList : System.Windows.Forms.UserControl {

		#region private fields
		/// <summary>
		/// Used as four margins rather than as a rectangle: Left and Width are the left and right
		/// insets, Top and Height the top and bottom ones.
		/// </summary>
		protected static Rectangle Margins = new Rectangle(7, 7, 7, 7);
		protected ArrayList FItems = new ArrayList();
		private int FItemHeight = 15;
		private int FSelectedIndex = -1;
		private System.ComponentModel.IContainer components = null;
		private ScrollBar sbVertical;
		private Border border1;
		#endregion

		#region Public Properties
		public int ViewFrom{
			get{ 
				return FViewFrom;
			}
			// Assigning the current value does nothing; otherwise the scroll bar range becomes the
			// number of items beyond one screen and its position follows the view.
			set{
				int from = SelectedIndex;
				if(FViewFrom == value) return;
				FViewFrom  = value;
				sbVertical.Max = FItems.Count - this.ListHeight / FItemHeight;
				sbVertical.Value = FViewFrom;
				if(from == SelectedIndex){
					this.Invalidate();
				}
			}
		}

		public int ViewCount{
			get{
				int vc = this.ListHeight / ItemHeight;
				if(vc >= Count) return Count;
				return vc;
			}
		}

		private int FViewFrom;

		/// <summary>
		/// With a height of 150 this is 136, which holds 9 rows of 15 pixels.
		/// </summary>
		private int ListHeight {
			get{
				return Height - Margins.Top - Margins.Height;
			}
		}
        #endregion

        #region constructor
        public ObjectList()
		{
			BackColor = Palette.TextBackColor;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			sbVertical.Value = 0;
			ViewFrom = 0;
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			TabStop = true;
		}


        #endregion

        #region Private properties
        /// <summary>
        /// The scroll bar is enabled only when the items overflow the view, and its range and
        /// position are only updated while it is visible.
        /// </summary>
        private void UpdateScrollBar(){
			sbVertical.Enabled = ViewCount < Count;
			if(sbVertical.Visible){
				sbVertical.Max = Count - ViewCount;
				sbVertical.Value = ViewFrom;
			}
		}
		#endregion

		#region Array functions 

		[EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design",
		"System.Drawing.Design.UITypeEditor, System.Drawing")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public object this[int index] {
			get{
				return FItems[index];
			}
			set{
				FItems[index] = value;
				UpdateScrollBar();
			}
		}

		public virtual int Add(object value){
			int result = FItems.Add(value);
			// The first item added to a list with no selection becomes selected, without raising
			// OnSelectedIndexChanged.
			if(SelectedIndex == -1) {
				FSelectedIndex = 0;
			}
			UpdateScrollBar();
			this.Invalidate();
			return result;
		}

		public virtual void Clear() {
			FItems.Clear();
			// An emptied list has no selection and its view starts at the top again.
			FSelectedIndex = -1;
			FViewFrom = 0;
			UpdateScrollBar();
			this.Invalidate();
		}

		public virtual void Remove(object value){
			FItems.Remove(value);
			// Pulls the selection back onto the last item; once the list is empty this makes it
			// -1.
			if(FSelectedIndex >= Count) {
				FSelectedIndex = Count - 1;
			}
			UpdateScrollBar();
			this.Invalidate();
		}

		public virtual void RemoveAt(int index){
			FItems.RemoveAt(index);
			if(FSelectedIndex >= Count) {
				FSelectedIndex = Count - 1;
			}
			UpdateScrollBar();
			this.Invalidate();
		}

		public int Count{
			get{
				return FItems.Count;
			}
		}
			
		#endregion

		#region public Property properties
		public int SelectedIndex {
			get{ return FSelectedIndex; }
			// Values at or past Count are clamped to the last item, and values below -1 are
			// ignored, leaving the index as it was.
			set{ 
				bool changed = false;
				int prev = FSelectedIndex;
				int prevViewFrom = ViewFrom;
				if(value >= Count){
					changed = FSelectedIndex != Count - 1; 
					FSelectedIndex = Count - 1; 
				} else if(value >= -1){
					changed = FSelectedIndex != value; 
					FSelectedIndex = value;
				}
				// Scrolls so the selection stays visible: with 9 rows, ViewFrom 0 and a new index
				// of 12, the view moves to 4 so rows 4 to 12 show. An index above the view becomes
				// the first row, and a list that fits entirely is shown from 0.
				if(this.ListHeight / FItemHeight < FSelectedIndex - ViewFrom + 1) {
					this.ViewFrom = FSelectedIndex - ListHeight / FItemHeight + 1;
					changed = true;
				} else if(FSelectedIndex < ViewFrom && FSelectedIndex >= 0 ){
					this.ViewFrom = FSelectedIndex;
					changed = true;
				} else if(this.ListHeight  / FItemHeight >= Count) {
					this.ViewFrom = 0;
				} else {
					this.ViewFrom = ViewFrom;
				}

				// The event fires when the index changed or when the view had to scroll.
				if(changed && OnSelectedIndexChanged != null){
					OnSelectedIndexChanged(this, new EventArgs());
				}
				// A scrolled view needs a full repaint; otherwise only the old and new selected
				// rows are redrawn straight onto the window.
				if(prevViewFrom != ViewFrom){
					this.Invalidate();
				} else if(prev != SelectedIndex){
					DrawItem(prev);
					DrawItem(SelectedIndex);
				}
				UpdateScrollBar();
			}
		}

		public object Selection{
			get{
				if(FSelectedIndex > -1 && FSelectedIndex < FItems.Count){
					return FItems[FSelectedIndex];
				} else {
					return null;
				}
			}
		}

		public int ItemHeight{
			get{
				return FItemHeight;
			}
			set{
				FItemHeight = value;
				this.Invalidate();
			}
		}

		public bool VerticalScrollVisible{
			get{
				return sbVertical.Visible;
			}
			set{
				sbVertical.Visible = value;
			}
		}

		#endregion

		#region Mouse functions

		protected override void OnMouseDown(MouseEventArgs e){
			base.OnMouseDown (e);
			// Finds the row under the pointer: at Y 40 with 15-pixel rows that is ViewFrom + 2. A
			// click below the last item selects it through the setter's clamp.
			SelectedIndex = ViewFrom + (e.Y - 7) / FItemHeight;
		}


		protected override void OnMouseWheel(MouseEventArgs e){
			// Wheel down selects the next item and wheel up the previous one, never going above
			// the first.
			if(e.Delta < 0) SelectedIndex++;
			if(e.Delta > 0 && SelectedIndex > 0) SelectedIndex--;                               
			base.OnMouseWheel (e);
		}
		
		#endregion 

		protected override void OnResize(EventArgs e){
			base.OnResize (e);
			// Keeps the scroll bar inside the top and right margins and as tall as the list area.
			sbVertical.Location = new Point(this.Width - 7 - sbVertical.Width, 7);
			sbVertical.Height = ListHeight;
			UpdateScrollBar();
		}

		#region Drawing functions

		private void DrawStringList(){
            using (Graphics gr = Graphics.FromHwnd(this.Handle))
				DrawStringList(gr);
		}

		protected virtual void DrawItemText(ObjectListItemArgs args){
			args.Graphics.DrawString(args.Item.ToString(), this.Font,
				args.TextBrush, args.Bounds, args.StringFormat);
		}

		protected virtual void DrawItemBackground(ObjectListItemArgs args){
			args.Graphics.FillRectangle(args.BackgroundBrush, args.Bounds);
		}

		protected void DrawItem(int index){
			// Rows before ViewFrom or past the visible range are skipped, which also covers an
			// index of -1.
			if(index < ViewFrom || index > ViewFrom + ViewCount) return;
			Rectangle bounds = new Rectangle(Margins.Left, Margins.Top, 
				Width - Margins.Left - Margins.Width, FItemHeight);
			bounds.Offset(0, ItemHeight * (index - ViewFrom));
			using (Graphics gr = Graphics.FromHwnd(this.Handle))
				DrawItem(gr, index, bounds);
		}
		protected void DrawItem(Graphics gr, int index, Rectangle rect){
			Brush back;
			Brush text;
			if(index == SelectedIndex) {
				back = new SolidBrush(Palette.ForeColor);
				text = new SolidBrush(Palette.TextBackColor);
			} else {
				back = new SolidBrush(Palette.TextBackColor);
				text = new SolidBrush(Palette.ForeColor);
			}

			ObjectListItemArgs args = new ObjectListItemArgs(gr, 
				FItems[index], rect, index, back, text);
			DrawItemBackground(args);
			
			// A handler replaces only the text drawing; the background is always painted by
			// DrawItemBackground.
			if(OnDrawItemText != null){
				OnDrawItemText(this, args);
			} else {
			    DrawItemText(args);
			}
			back.Dispose();
			text.Dispose();
			args.StringFormat.Dispose();
		}

		/// <summary>
		/// Paints into an offscreen bitmap, first the background and then the rows from ViewFrom
		/// downward until a row would start past the bottom margin. The return inside the loop
		/// still reaches the finally block, which copies the bitmap to the target.
		/// </summary>
		private void DrawStringList(Graphics graphic){
			Bitmap bitmap = new Bitmap(Width, Height);
			Graphics gr = Graphics.FromImage(bitmap);
			try{
				Rectangle rect = new Rectangle(Margins.Left, Margins.Top,
					Width - Margins.Left - Margins.Width, FItemHeight);

				using (SolidBrush back = new SolidBrush(Palette.TextBackColor))
					gr.FillRectangle(back, ClientRectangle);
				for(int index = ViewFrom; index < Count; index++){
					if(rect.Top > Height - Margins.Top ) return;
					DrawItem(gr, index, rect);
					rect.Offset(0, FItemHeight);
				}

			} finally {
				graphic.DrawImage(bitmap, 0, 0, Width, Height);
				gr.Dispose();
				bitmap.Dispose();
			}
		}

		protected override void OnPaint(PaintEventArgs e){
			DrawStringList(e.Graphics);	
		}

		#endregion

		#region Keyborard functions

		/// <summary>
		/// Down and Up move the selection and repaint the whole list at once; the key is still
		/// passed on to the base class.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData){

			if (keyData == Keys.Down){
				SelectedIndex ++;
				DrawStringList();
			} 
			if (keyData == Keys.Up && SelectedIndex > 0){         
				SelectedIndex--;
				DrawStringList();
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}
		#endregion

		#region Events
		
		public event EventHandler OnSelectedIndexChanged;
		public event ObjectListItemEventHandler OnDrawItemText;
		
		#endregion

		#region hack

		/// <summary>
		/// Always reports true and ignores assignments.
		/// </summary>
		public bool TabStop{
			get{	return true;	}
			set{}
		}

		#endregion

		private void sbVertical_ValueChanged(object sender, System.EventArgs e)
		{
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
			this.sbVertical = new WindowSkin.ScrollBar();
			this.border1 = new WindowSkin.Border();
			this.SuspendLayout();
			// 
			// sbVertical
			// 
			this.sbVertical.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.sbVertical.BackColor = System.Drawing.Color.FromArgb(213, 213, 213);
			this.sbVertical.Location = new System.Drawing.Point(249, Margins.Top);
			this.sbVertical.Max = 100;
			this.sbVertical.Name = "sbVertical";
			this.sbVertical.Orientation = System.Windows.Forms.ScrollOrientation.VerticalScroll;
			this.sbVertical.Size = new System.Drawing.Size(10, this.Height - Margins.Top - Margins.Height);
			this.sbVertical.TabIndex = 2;
			this.sbVertical.Value = 0;
			this.sbVertical.ValueChanged += new System.EventHandler(this.sbVertical_ValueChanged);
			// 
			// border1
			// 
			this.border1.BackColor = System.Drawing.Color.FromArgb(132, 62, 33);
			this.border1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.border1.Location = new System.Drawing.Point(0, 0);
			this.border1.MinimizedBox = false;
			this.border1.Name = "border1";
			this.border1.ShowCaption = false;
			this.border1.Size = new System.Drawing.Size(267, 150);
			this.border1.Sizeable = false;
			this.border1.TabIndex = 3;
			this.border1.TabStop = false;
			// 
			// ObjectList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.border1);
			this.Controls.Add(this.sbVertical);
			this.Name = "ObjectList";
			this.Size = new System.Drawing.Size(267, 150);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
