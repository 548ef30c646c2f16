namespace WindowSkin
{
    partial class StringList
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.sbVertical = new ScrollBar();
            this.border1 = new Border();
            this.SuspendLayout();
            // 
            // sbVertical
            // 
            this.sbVertical.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.sbVertical.BackColor = System.Drawing.Color.FromArgb(224, 203, 189);
            this.sbVertical.Location = new System.Drawing.Point(184, 7);
            this.sbVertical.Max = 100;
            this.sbVertical.Name = "sbVertical";
            this.sbVertical.Orientation = System.Windows.Forms.ScrollOrientation.VerticalScroll;
            this.sbVertical.Size = new System.Drawing.Size(10, 122);
            this.sbVertical.TabIndex = 1;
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
            this.border1.Size = new System.Drawing.Size(200, 136);
            this.border1.Sizeable = false;
            this.border1.TabIndex = 0;
            this.border1.TabStop = false;
            // 
            // StringList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sbVertical);
            this.Controls.Add(this.border1);
            this.Name = "StringList";
            this.Size = new System.Drawing.Size(200, 136);
            this.ResumeLayout(false);
        }

        #endregion

        private Border border1;
        private ScrollBar sbVertical;
    }
}
