/*
 * A skinned integer spinner: a text box shows the number, while two small buttons, the Up and Down
 * keys and the mouse wheel each change it through the Value property. Value keeps no field of its
 * own. Its getter parses the box's text, and its setter runs the validator, clamps to the bounds,
 * writes the text back and then raises ValueChanged. MinimumValue and MaximumValue keep the lower
 * bound strictly below the upper one and pull Value into range whenever either changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowSkin
{
	public class IntegerBox: System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private Button btnUp;
		private Button btnDown;
		private TextBox txtInteger;

		public IntegerBox()
		{
			WheelStep = 1;
			Increment = 1;
			InitializeComponent();
			txtInteger.MouseWheel += new MouseEventHandler( txtInteger_MouseWheel );
			txtInteger.KeyDown += new KeyEventHandler( txtInteger_KeyDown );
		}

		/// <summary>
		/// Arrow keys always step by one, not by Increment.
		/// </summary>
		private void txtInteger_KeyDown(object sender, KeyEventArgs e)
		{
			switch( e.KeyCode )
			{
				case Keys.Up:
					Value ++;
					break;
				case Keys.Down:
					Value--;
					break;
			}
		}

		/// <summary>
		/// Only the sign of Delta counts, so each wheel event moves by WheelStep however far the
		/// wheel turned.
		/// </summary>
		private void txtInteger_MouseWheel(object sender, MouseEventArgs e)
		{
			if( e.Delta > 0 )
				Value += WheelStep;
			else
				Value -= WheelStep;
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

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnUp = new WindowSkin.Button();
			this.btnDown = new WindowSkin.Button();
			this.txtInteger = new WindowSkin.TextBox();
			this.SuspendLayout();
			// 
			// btnUp
			// 
			this.btnUp.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnUp.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.btnUp.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnUp.Down = false;
			this.btnUp.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.btnUp.Image = WindowSkin.ButtonImages.Arrow_up_3x2;
			this.btnUp.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnUp.Location = new System.Drawing.Point(40, 0);
			this.btnUp.Name = "btnUp";
			this.btnUp.RadioButton = false;
			this.btnUp.Size = new System.Drawing.Size(20, 10);
			this.btnUp.TabIndex = 43;
			this.btnUp.TabStop = false;
			this.btnUp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// btnDown
			// 
			this.btnDown.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnDown.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.btnDown.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnDown.Down = false;
			this.btnDown.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.btnDown.Image = WindowSkin.ButtonImages.Arrow_down_3x2;
			this.btnDown.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnDown.Location = new System.Drawing.Point(40, 9);
			this.btnDown.Name = "btnDown";
			this.btnDown.RadioButton = false;
			this.btnDown.Size = new System.Drawing.Size(20, 10);
			this.btnDown.TabIndex = 42;
			this.btnDown.TabStop = false;
			this.btnDown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// txtInteger
			// 
			this.txtInteger.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Top)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right);
			this.txtInteger.Location = new System.Drawing.Point(0, 0);
			this.txtInteger.Name = "txtInteger";
			this.txtInteger.ReadOnly = true;
			this.txtInteger.Size = new System.Drawing.Size(41, 19);
			this.txtInteger.TabIndex = 41;
			this.txtInteger.TabStop = false;
			this.txtInteger.Text = "0";
			this.txtInteger.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtInteger.TextType = WindowSkin.TextBox.TextTypes.Integer;
			// 
			// IntegerBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.txtInteger);
			this.MaximumSize = new System.Drawing.Size(100, 19);
			this.MinimumSize = new System.Drawing.Size(60, 19);
			this.Name = "IntegerBox";
			this.Size = new System.Drawing.Size(60, 19);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			Value += Increment;
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			Value -= Increment;
		}

		private int FMinimumValue;
		[Browsable(true)]
		public int MinimumValue
		{
			get{ return FMinimumValue; }
			set
			{
				FMinimumValue = value;
				// Raising the minimum to or past the maximum pushes the maximum just above it:
				// with maximum 100, setting the minimum to 100 makes the maximum 101.
				if( FMinimumValue >= FMaximumValue )
					FMaximumValue = FMinimumValue + 1;
				if( Value < FMinimumValue )
					Value = FMinimumValue;
			}
		}

		private int FMaximumValue = 100;
		[Browsable(true)]
		public int MaximumValue
		{
			get{ return FMaximumValue; }
			set
			{
				FMaximumValue = value;
				// Mirror of MinimumValue: lowering the maximum to or below the minimum pulls the
				// minimum to one below it.
				if( FMinimumValue >= FMaximumValue )
					FMinimumValue = FMaximumValue - 1;
				if( Value > FMaximumValue )
					Value = FMaximumValue;
			}
		}

		public delegate int ValueChangeValidate(object sender, int prevValue, int nextValue);
		private ValueChangeValidate FOnValueChangeValidator;
		[Browsable(true)]
		public event ValueChangeValidate ValueChangeValidator
		{
			add{ FOnValueChangeValidator += value; }
			remove{ FOnValueChangeValidator -= value; }
		}

		[Browsable(true)]
		public int Value
		{
			// An emptied text box reads as the minimum.
			get{ return txtInteger.Text == "" ? MinimumValue : System.Convert.ToInt32( txtInteger.Text ); }
			set
			{
				int prevValue = Value;
				// The validator is consulted only for a real change, and what it returns is still
				// clamped; with several handlers attached, the last one's return value is used.
				if( prevValue != value && FOnValueChangeValidator != null )
					value = FOnValueChangeValidator( this, prevValue, value );
				if( value > MaximumValue )
					value = MaximumValue;
				if( value < MinimumValue )
					value = MinimumValue;
				txtInteger.Text = value.ToString();
				// The change test uses the clamped result: at 98 of 100 with Increment 5 the value
				// becomes 100 and the event fires, while at 100 it stays 100 and nothing fires.
				if( prevValue != value && FValueChanged != null )
					FValueChanged(this, EventArgs.Empty);
			}
		}

		[Browsable(true)]
		public event EventHandler ValueChanged
		{
			add{ FValueChanged += value; }
			remove{ FValueChanged -= value; }
		}

		[DefaultValue(false),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool AllowManualEditing
		{
			get{ return !txtInteger.ReadOnly; }
			set{ txtInteger.ReadOnly = !value; }
		}

		private System.EventHandler FValueChanged;

		[DefaultValue(1),
		Browsable(true),
		Description("Изменение значения за один поворот колесика мышки")]
		public int WheelStep{get;set;}

		[DefaultValue(1),
		Browsable(true),
		Description("Изменение значения за один клик мышки")]
		public int Increment{get;set;}

		/// <summary>
		/// Hides the base property so the inner text box is disabled along with the control.
		/// </summary>
		public new bool Enabled
		{
			set
			{
				base.Enabled = value;
				txtInteger.Enabled = value;
			}
			get
			{
				return base.Enabled;
			}
		}

		/// <summary>
		/// Writes the text directly, so neither the validator nor ValueChanged runs; a value
		/// outside the bounds is ignored and the old value stays.
		/// </summary>
		public void InitValue(int value)
		{
			if( value >= MinimumValue && value <= MaximumValue )
				txtInteger.Text = value.ToString();
		}
	}
}
