/*
 * A ComboBox, fixed to DropDownList and owner-drawn, that paints its own bevelled frame and shows
 * either the selected item (FixedList) or an integer Value (UpDown). Two skinned Buttons are
 * stacked at the right edge. The buttons, and in UpDown mode the arrow keys, call UpSelection or
 * DownSelection, which step SelectedIndex by one or Value by Increment. UpdateButtons disables an
 * arrow whose limit is reached and runs after each SelectedIndex or Value change. OnResize keeps
 * the two buttons splitting the height.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace WindowSkin
{
	public class SelectBox : System.Windows.Forms.ComboBox
	{
		public enum BoxTypes 
		{
			FixedList = 0,
			UpDown = 1
		}

		// Read on each use, so a change of Palette.CurrentSkin shows at the next paint.
		private static Color[] Colors { get { return Palette.Colors; } }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Private fields
		/// <summary>
		/// These are created in InitializeComponent, so they are null during BeforeInit; OnResize
		/// checks for null for that reason.
		/// </summary>
		private Button btnDown;
		private Button btnUp;

		private BoxTypes FBoxType;
		/// <summary>
		/// The Value setter clamps this field to MinValue..MaxValue, and the MinValue and MaxValue
		/// setters write it directly.
		/// </summary>
		private int FValue;

		private int FMinValue;
		private bool FAllowEmpty = true;
		private int FMaxValue = 100;
		private int FIncrement = 1;
		#endregion

		#region Constructors
		/// <summary>
		/// The order matters: the width is set before the buttons exist, then BoxType, then the
		/// buttons are created, and AfterInit hooks their events once they exist.
		/// </summary>
		public SelectBox(BoxTypes boxType) : base()
		{
			BeforeInit();
			this.BoxType = boxType;
			InitializeComponent();
			AfterInit();

			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// BoxType keeps the enum default, FixedList.
		/// </summary>
		public SelectBox() : base()
		{
			BeforeInit();			
			InitializeComponent();
			AfterInit();
		}
		#endregion

		#region Dispose
		/// <summary>
		/// The two buttons sit in Controls, so base.Dispose disposes them as child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnDown = new Button();
			this.btnUp = new Button();
			this.SuspendLayout();
			// 
			// btnDown
			// 
			this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDown.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(69)), ((System.Byte)(101)));
			this.btnDown.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnDown.Down = false;
			this.btnDown.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(201)), ((System.Byte)(214)));
			this.btnDown.Image = global::WindowSkin.ButtonImages.Down_White;
			this.btnDown.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnDown.Location = new System.Drawing.Point(42, 11);
			this.btnDown.Name = "btnDown";
			this.btnDown.RadioButton = false;
			this.btnDown.Size = new System.Drawing.Size(21, 9);
			this.btnDown.TabIndex = 9;
			this.btnDown.TabStop = false;
			this.btnDown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnDown.DoubleClick += new System.EventHandler(this.btnDown_Click);
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUp.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(69)), ((System.Byte)(101)));
			this.btnUp.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnUp.Down = false;
			this.btnUp.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(201)), ((System.Byte)(214)));
			this.btnUp.Image = global::WindowSkin.ButtonImages.Up_White;
			this.btnUp.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnUp.Location = new System.Drawing.Point(42, 3);
			this.btnUp.Name = "btnUp";
			this.btnUp.RadioButton = false;
			this.btnUp.Size = new System.Drawing.Size(21, 9);
			this.btnUp.TabIndex = 8;
			this.btnUp.TabStop = false;
			this.btnUp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnUp.DoubleClick += new System.EventHandler(this.btnUp_Click);
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// SelectBox
			// 
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnUp);
			this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ResumeLayout(false);
			
		}
		#endregion

		#region Private methods
		private void BeforeInit()
		{
			this.Width = 121;
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
		}

		/// <summary>
		/// Both buttons send focus straight back to the box, so focus never stays on an arrow.
		/// </summary>
		private void AfterInit()
		{
			this.btnUp.GotFocus += new EventHandler(this.btnUp_GotFocus);
			this.btnDown.GotFocus += new EventHandler(this.btnUp_GotFocus);

		}

		[Browsable(false)]
		public override Color BackColor
		{
			// The value comes from Palette and Enabled, and the setter discards every assignment.
			get
			{
				if(this.Enabled)
					return Palette.TextBackColor;

				return Palette.BackColor;
			}
			set{}
		}

		private void btnUp_GotFocus(object sender, EventArgs e)
		{
			this.Focus();
		}
		#endregion
		
		#region Draw routines
		/// <summary>
		/// Four nested one-pixel rectangles form the bevel, then the interior is filled. At 121x21
		/// the rectangles are (0,0,120,20), (0,0,119,19), (1,1,118,18) and (1,1,117,17), and the
		/// fill is (2,2,117,17).
		/// </summary>
		private void DrawComponent(Graphics gr)
		{
			Rectangle rect;
			rect = new Rectangle(0, 0, Width-1, Height-1);
			gr.DrawRectangle(new Pen(Colors[0]), rect);
			rect.Width-=1;
			rect.Height-=1;
			gr.DrawRectangle(new Pen(Colors[6]), rect);
			
			rect.Offset(1, 1);
			rect.Width-=1;
			rect.Height-=1;

			gr.DrawRectangle(new Pen(Colors[1]), rect);
			rect.Width-=1;
			rect.Height-=1;

			gr.DrawRectangle(new Pen(Colors[5]), rect); 

			rect.Offset(1, 1);
			if(this.Enabled)
				gr.FillRectangle(new SolidBrush(BackColor), rect);
			else
				gr.FillRectangle(new SolidBrush(Parent.BackColor), rect);

			// The text area stops before the button column: 117 minus 21 gives 96 wide.
			rect.Width-=this.btnUp.Width;
			switch(this.BoxType)
			{
				case BoxTypes.FixedList:
					this.DrawSelectedItem(gr, rect);
					break;
				case BoxTypes.UpDown:
					this.DrawValue(gr, rect);
					break;
			}

			// The focus frame redraws over the outermost bevel line.
			if(this.Focused)
			{
				rect = new Rectangle(0 ,0, Width-1, Height-1);
				gr.DrawRectangle(new Pen(Colors[9]), rect);
			}
		}

		private void DrawValue(Graphics gr, Rectangle rect)
		{
			StringFormat strFormat;
			strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Near;
			strFormat.LineAlignment = StringAlignment.Center;
			if(this.Enabled)
				gr.DrawString(this.Value.ToString(), this.Font, new SolidBrush(Palette.ForeColor), rect, strFormat);
			else
				gr.DrawString(this.Value.ToString(), this.Font, new SolidBrush(Palette.DisabledForeColor), rect, strFormat);
		}

		private void DrawSelectedItem(Graphics gr, Rectangle rect)
		{
			StringFormat strFormat;
			strFormat = new StringFormat();
			strFormat.Alignment = StringAlignment.Near;
			strFormat.LineAlignment = StringAlignment.Center;
			// Non-string items, and no selection at all (index -1), are passed to OnDrawItem so
			// DrawItem handlers can draw them.
			if(this.SelectedItem is string)
			{
				if(this.Enabled)
					gr.DrawString(this.SelectedItem.ToString(), this.Font, new SolidBrush(Palette.ForeColor), rect, strFormat);
				else
					gr.DrawString(this.SelectedItem.ToString(), this.Font, new SolidBrush(Palette.DisabledForeColor), rect, strFormat);
			}
			else
			{
				DrawItemEventArgs e = new DrawItemEventArgs(gr, this.Font, rect, this.SelectedIndex, DrawItemState.Selected);
				this.OnDrawItem(e);
			}
		}
		#endregion

		#region List handling routines
		/// <summary>
		/// Up means a lower index in FixedList but a higher Value in UpDown.
		/// </summary>
		private void UpSelection() 
		{ 
			int x;
			switch(this.BoxType)
			{
				default:
					return;
				case BoxTypes.FixedList:
					// The SelectedIndex setter ignores out-of-range indexes, so at the first item
					// x equals the index and no repaint runs. From index 0, the index becomes -1
					// only when empty selection is allowed.
					this.SelectedIndex = (x = this.SelectedIndex) - 1;
					if(x != this.SelectedIndex) 
						this.Invalidate();
					break;
				case BoxTypes.UpDown:
					// The Value setter clamps: 98 plus 5 with MaxValue 100 gives 100.
					this.Value += this.Increment;
					this.Invalidate();
					break;
			}
		}
		
		private void DownSelection() 
		{ 
			int x;
			switch(this.BoxType)
			{
				default:
					return;
				case BoxTypes.FixedList:
					// At the last item, Count is rejected by the setter and the index stays.
					this.SelectedIndex = (x = this.SelectedIndex) + 1;
					if(x != this.SelectedIndex) 
						Invalidate();
					break;
				case BoxTypes.UpDown:
					this.Value -= this.Increment;
					this.Invalidate();
					break;
			}
		}
		#endregion

		#region On-event routines
		protected override void OnPaint(PaintEventArgs e)
		{
			DrawComponent(e.Graphics);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			if(this.btnUp != null && this.btnDown != null)
			{
				// For Height 21 each button is (21-3)/2 = 9 high, with the up button at top 2 and
				// the down button at 21-2-9 = 10.
				int height = (this.Height-3) / 2;

				this.btnUp.Left = this.Width - this.btnUp.Width - 2;
				this.btnUp.Height= height;
				this.btnUp.Top= 2;

				this.btnDown.Height = height;
				this.btnDown.Top = this.Height - 2 - height;
				this.btnDown.Left = this.Width - this.btnDown.Width - 2;
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// This also covers selection changes made from the dropdown list, which keeps the arrow
		/// states current.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged (e);
			UpdateButtons();
			this.Invalidate();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{			
			// The arrow keys step only in UpDown mode.
			if(this.BoxType == BoxTypes.UpDown)
			{
				if(e.KeyCode == Keys.Up) UpSelection();			
				if(e.KeyCode == Keys.Down) DownSelection();
			}
			this.Invalidate();
		}
		#endregion

		#region Button routines
		/// <summary>
		/// Click and DoubleClick both come here, so a quick second press still steps.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			UpSelection();
			this.Focus();
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			DownSelection();	
			this.Focus();
		}
		#endregion

		#region Public properties
		[Browsable(true),
		Description("Allows an empty selection")]
		public bool AllowEmptySelection
		{
			get
			{
				// An empty list always counts as allowing empty selection, whatever the flag says.
				return (this.FAllowEmpty || this.Items.Count == 0);
			}
			set
			{
				this.FAllowEmpty = value;
				// With no items, the SelectedIndex setter rejects 0, so nothing changes.
				if(!value && this.SelectedIndex == -1) this.SelectedIndex = 0;
			}
		}

		[DesignerSerializationVisibility(
			 DesignerSerializationVisibility.Visible), 
		     Browsable(true)]
		public override int SelectedIndex
		{
			get { return base.SelectedIndex; }
			set 
			{ 
				// With 3 items, indexes -1..2 are accepted when empty is allowed and 0..2
				// otherwise; anything else is silently ignored.
				int minValue = 0;
				if(this.AllowEmptySelection) minValue = -1;

				if(value < minValue || value >= this.Items.Count)
					return; 
				
				base.SelectedIndex = value; 
				this.UpdateButtons();
				Invalidate();
			}
		}

		private void UpdateButtons()
		{
			int x = 0;
			if(this.AllowEmptySelection) x = -1;

			switch(this.BoxType)
			{
				case BoxTypes.FixedList:
					// The up arrow is disabled at the lowest allowed index (-1 or 0), and the down
					// arrow at the last item.
					this.btnUp.Enabled = !(this.SelectedIndex == x);
					this.btnDown.Enabled = (this.SelectedIndex < this.Items.Count-1);
					break;
			}

			if(this.BoxType == BoxTypes.UpDown)
			{
				// These are equality tests, so they rely on Value clamping FValue into the range.
				this.btnUp.Enabled = !(this.FValue == this.FMaxValue);
				this.btnDown.Enabled = !(this.FValue == this.FMinValue);
			}
		}


		[Browsable(true)]
		public BoxTypes BoxType
		{
			get 
			{
				return this.FBoxType;
			}
			set
			{
				// Changing the mode does not call UpdateButtons, so the arrow states update at the
				// next change of index or value.
				this.FBoxType = value;
				this.Invalidate();
			}
		}

		[Browsable(true)]
		public int MaxValue
		{
			get{ return this.FMaxValue; }
			set
			{
				// MinValue is kept at or below MaxValue. With range 0..100 and Value 80, setting
				// 50 moves Value to 50 without calling UpdateButtons.
				this.FMaxValue = value;

				if(this.FMinValue > this.FMaxValue)
					this.FMinValue = this.FMaxValue;

				if(this.FValue > this.FMaxValue)
					this.FValue = this.FMaxValue;
			}
		}

		[Browsable(true)]
		public int MinValue
		{
			get{ return this.FMinValue; }
			set
			{
				this.FMinValue = value;

				// This mirrors MaxValue by pushing MaxValue up to MinValue when needed.
				if(this.FMinValue > this.FMaxValue)
					this.FMaxValue = this.FMinValue;
				
				if(this.FValue < this.FMinValue)
					this.FValue = this.FMinValue;
			}
		}

		[Browsable(true)]
		public int Value
		{
			get{ return this.FValue; }
			set
			{
				this.FValue = value;

				// Because the range setters keep MinValue at or below MaxValue, the result always
				// lies in range; for example, -5 with range 0..100 gives 0.
				if(this.FValue < this.FMinValue)
					this.FValue = this.FMinValue;
				if(this.FValue > this.FMaxValue)
					this.FValue = this.FMaxValue;

				this.UpdateButtons();
			}
		}

		[Browsable(true)]
		public int Increment
		{
			get 
			{
				return FIncrement;
			}
			set
			{
				// A step must be positive and smaller than the range: with 0..100, 99 is accepted
				// and 100 is not. A rejected value keeps the old step.
				if(value > 0 && value < this.MaxValue - this.MinValue)
					FIncrement = value;
			}
		}
		#endregion
	}
}
