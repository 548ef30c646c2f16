/*
 * Lets the user shift an amount from one starting value to another. Whatever is added on the left
 * is taken from the right, so the two results always sum to the two starts. Init sets the starts,
 * the step and the initial shift. The arrow buttons, the arrow keys and the mouse wheel on either
 * text box all go through LeftUp or LeftDown, which move the shift by one step and raise
 * ValueChanged. UpdateValues then rewrites every label and text box from the stored fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin{
	/// <summary>
	/// Summary description for NumberDevider.
	/// </summary>
	public class NumberDevider : System.Windows.Forms.UserControl{
		private System.ComponentModel.Container components = null;

		private Button btnLeft;
		private TextBox txtLeftAdd;
		private Button btnRight;
		private TextBox txtRightAdd;
		private System.Windows.Forms.Label lblLeftStart;
		private System.Windows.Forms.Label lblRightStart;
		private System.Windows.Forms.Label lblRightResult;
		private System.Windows.Forms.Label lblLeftResult;

		public NumberDevider(){
			InitializeComponent();
			
			txtLeftAdd.MouseWheel += new MouseEventHandler(txtLeftAdd_MouseWheel);
			txtRightAdd.MouseWheel += new MouseEventHandler(txtRightAdd_MouseWheel);
		}

		#region Public events

		public event EventHandler ValueChanged;


		#endregion

		#region Event Handling

		/// <summary>
		/// Wheel up on the right box calls LeftDown, which lowers the left shift and so raises the
		/// right value shown here; wheel down does the reverse.
		/// </summary>
		private void txtRightAdd_MouseWheel(object sender, MouseEventArgs e){
			if(e.Delta > 0) LeftDown();
			if(e.Delta < 0) LeftUp();
		}

		private void txtLeftAdd_MouseWheel(object sender, MouseEventArgs e){
			if(e.Delta > 0) LeftUp();
			if(e.Delta < 0) LeftDown();
		}
	
		#endregion 

		#region Private properties

		private int _left_start;
		private int _right_start;
		private int _addition;
		/// <summary>
		/// Amount added or removed per move; Init overwrites this default of 1.
		/// </summary>
		private int _step = 1;

		private int MinStart{
			get{
				return Math.Min(_left_start, _right_start);
			}
		}

		/// <summary>
		/// Shift clamped in size to the smaller start while keeping its sign: with starts 120 and
		/// 80 and _addition -100 this gives -80, so the results become 40 and 160.
		/// </summary>
		private int Addition {
			get{
				return Math.Min(Math.Abs(_addition), MinStart) * Math.Sign(_addition);
			}
		}

        #endregion

        #region Public properties
        public int LeftValue{
            get{
                return Addition;
            }
        }

        public int RightValue{
            get{
                return -Addition;
            }
        }


		#endregion

        #region initialisation
        public void Init(int left_start, int right_start, int left_value, int right_value, int step)
		{
			_left_start = left_start;
			_right_start = right_start;
			_step = step;

			// The two initial shifts must cancel each other and each must be a multiple of step; a
			// step of zero makes the modulo throw a DivideByZeroException.
			if(left_value + right_value != 0){
				throw(new Exception("initial values must be equal")); 
			}
			if(left_value % step != 0 || right_value % step != 0 ){
				throw(new Exception("initial values must be devided on step")); 
			}

			_addition = left_value;

			UpdateValues();
		}

        #endregion

        #region operations with addition

        /// <summary>
        /// Raises the left shift by one step only while it is below the smaller start; ValueChanged
        /// fires before the displays are refreshed, and UpdateValues runs even when nothing moved.
        /// </summary>
        private void LeftUp(){
			if(_addition < MinStart){
				_addition += _step;
				if(ValueChanged != null){
					ValueChanged(this, EventArgs.Empty);
				}
			}
			UpdateValues();
		}

		private void LeftDown(){
			if(_addition > -MinStart){
				_addition -= _step;
				if(ValueChanged != null){
					ValueChanged(this, EventArgs.Empty);
				}
			}
			UpdateValues();
		}

		private void btnLeft_Click(object sender, System.EventArgs e)
		{
			LeftUp();
		}

		/// <summary>
		/// Formats a shift with an explicit sign: 5 gives "+5", -5 gives "-5" and 0 gives "0".
		/// </summary>
		private string AdditionString(int addition){
			if(addition == 0) return "0";
			if(addition > 0) return "+" + addition.ToString();
			return addition.ToString();
		}

		private void btnRight_Click(object sender, System.EventArgs e)
		{
			LeftDown();
		}
		#endregion

		/// <summary>
		/// Text boxes show the clamped shift and its negation; the result labels add it to the left
		/// start and subtract it from the right one.
		/// </summary>
		private void UpdateValues(){
			txtLeftAdd.Text = AdditionString(Addition);
			txtRightAdd.Text = AdditionString(-Addition);

			lblLeftStart.Text = _left_start.ToString();
			lblRightStart.Text = _right_start.ToString();

			lblLeftResult.Text = (_left_start + Addition).ToString();
			lblRightResult.Text = (_right_start - Addition).ToString();
		}

		private void txtLeftAdd_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyData){
				case Keys.Left:
				case Keys.Up:
					LeftUp();
					break;
				case Keys.Right:
				case Keys.Down:
					LeftDown();
					break;
			}
			// Every key press is suppressed, so the box cannot be typed into and only the arrow
			// keys change the value.
			e.SuppressKeyPress = true;
		}

		private void txtRightAdd_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyData){
				case Keys.Left:
				case Keys.Up:
					LeftDown();
					break;
				case Keys.Right:
				case Keys.Down:
					LeftUp();
					break;
			}
			e.SuppressKeyPress = true;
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
			this.lblLeftStart = new System.Windows.Forms.Label();
			this.lblRightStart = new System.Windows.Forms.Label();
			this.lblRightResult = new System.Windows.Forms.Label();
			this.lblLeftResult = new System.Windows.Forms.Label();
			this.btnRight = new WindowSkin.Button();
			this.btnLeft = new WindowSkin.Button();
			this.txtLeftAdd = new WindowSkin.TextBox();
			this.txtRightAdd = new WindowSkin.TextBox();
			this.SuspendLayout();
			// 
			// lblLeftStart
			// 
			this.lblLeftStart.Location = new System.Drawing.Point(0, 3);
			this.lblLeftStart.Name = "lblLeftStart";
			this.lblLeftStart.Size = new System.Drawing.Size(45, 14);
			this.lblLeftStart.TabIndex = 5;
			this.lblLeftStart.Text = "120";
			this.lblLeftStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblRightStart
			// 
			this.lblRightStart.Location = new System.Drawing.Point(50, 3);
			this.lblRightStart.Name = "lblRightStart";
			this.lblRightStart.Size = new System.Drawing.Size(45, 14);
			this.lblRightStart.TabIndex = 6;
			this.lblRightStart.Text = "120";
			this.lblRightStart.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblRightResult
			// 
			this.lblRightResult.Location = new System.Drawing.Point(50, 42);
			this.lblRightResult.Name = "lblRightResult";
			this.lblRightResult.Size = new System.Drawing.Size(45, 14);
			this.lblRightResult.TabIndex = 8;
			this.lblRightResult.Text = "120";
			this.lblRightResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblLeftResult
			// 
			this.lblLeftResult.Location = new System.Drawing.Point(0, 42);
			this.lblLeftResult.Name = "lblLeftResult";
			this.lblLeftResult.Size = new System.Drawing.Size(45, 14);
			this.lblLeftResult.TabIndex = 7;
			this.lblLeftResult.Text = "120";
			this.lblLeftResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnRight
			// 
			this.btnRight.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.btnRight.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnRight.Down = false;
			this.btnRight.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.btnRight.Image = ButtonImages.Right_White;
			this.btnRight.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnRight.Location = new System.Drawing.Point(48, 19);
			this.btnRight.Name = "btnRight";
			this.btnRight.RadioButton = false;
			this.btnRight.Size = new System.Drawing.Size(13, 19);
			this.btnRight.TabIndex = 3;
			this.btnRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
			// 
			// btnLeft
			// 
			this.btnLeft.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(54)), ((System.Byte)(98)), ((System.Byte)(101)));
			this.btnLeft.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnLeft.Down = false;
			this.btnLeft.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(197)), ((System.Byte)(212)), ((System.Byte)(214)));
			this.btnLeft.Image = ButtonImages.Left_White;
			this.btnLeft.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnLeft.Location = new System.Drawing.Point(35, 19);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.RadioButton = false;
			this.btnLeft.Size = new System.Drawing.Size(13, 19);
			this.btnLeft.TabIndex = 0;
			this.btnLeft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
			// 
			// txtLeftAdd
			// 
			this.txtLeftAdd.Location = new System.Drawing.Point(0, 19);
			this.txtLeftAdd.Name = "txtLeftAdd";
			this.txtLeftAdd.ReadOnly = false;
			this.txtLeftAdd.Size = new System.Drawing.Size(35, 20);
			this.txtLeftAdd.TabIndex = 2;
			this.txtLeftAdd.Text = "+200";
			this.txtLeftAdd.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtLeftAdd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLeftAdd_KeyDown);
			// 
			// txtRightAdd
			// 
			this.txtRightAdd.Location = new System.Drawing.Point(60, 19);
			this.txtRightAdd.Name = "txtRightAdd";
			this.txtRightAdd.ReadOnly = false;
			this.txtRightAdd.Size = new System.Drawing.Size(35, 20);
			this.txtRightAdd.TabIndex = 4;
			this.txtRightAdd.Text = "-200";
			this.txtRightAdd.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtRightAdd.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtRightAdd_KeyDown);
			// 
			// NumberDevider
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblRightResult);
			this.Controls.Add(this.lblLeftResult);
			this.Controls.Add(this.lblRightStart);
			this.Controls.Add(this.lblLeftStart);
			this.Controls.Add(this.btnRight);
			this.Controls.Add(this.btnLeft);
			this.Controls.Add(this.txtLeftAdd);
			this.Controls.Add(this.txtRightAdd);
			this.Name = "NumberDevider";
			this.Size = new System.Drawing.Size(100, 58);
			this.ResumeLayout(false);

		}
		#endregion
	}

}
