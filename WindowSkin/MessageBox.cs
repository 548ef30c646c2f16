/*
 * A skinned replacement for the standard message box. The static Show overloads fill in a default
 * caption and an OK button, then create the form, add the buttons for the chosen set, set the
 * caption and text, and show it modally, returning the clicked button's DialogResult. The form is
 * disposed as soon as the dialog closes. Button labels are read from the public static STR_
 * strings when the buttons are made, so changing those strings relabels every box shown
 * afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowSkin
{
	/// <summary>
	/// Форма сообщения
	/// </summary>
	public class MessageBox : System.Windows.Forms.Form
	{
		public static string STR_OK = "Ok";
		public static string STR_CANCEL = "Cancel";
		public static string STR_ABORT = "Abort";
		public static string STR_RETRY = "Retry";
		public static string STR_IGNORE = "Ignore";
		public static string STR_YES = "Yes";
		public static string STR_NO = "No";
		public static string STR_CAPTION = "Message";

		/// <summary>
		/// Protected so instances come only from Show or a derived form.
		/// </summary>
		protected MessageBox()
		{
			InitializeComponent();
		}

		public static DialogResult Show(string messageBoxText)
		{
			return MessageBox.Show( messageBoxText, STR_CAPTION );
		}

		public static DialogResult Show(string messageBoxText, string caption)
		{
			return MessageBox.Show( messageBoxText, caption, MessageBoxButtons.OK );
		}

		public static DialogResult Show(string messageBoxText, string caption, MessageBoxButtons buttons)
		{
			using( MessageBox msg = new MessageBox() )
			{
				msg.CreateButtons( buttons );
				msg.Text = caption;
				msg.lblMessage.Text = messageBoxText;
				return msg.ShowDialog();
			}
		}

		/// <summary>
		/// Создает кнопки в форме
		/// </summary>
		/// <param name="buttons"></param>
		private void CreateButtons(MessageBoxButtons buttons)
		{
			// Three slots cover the largest button set; butlen says how many are filled.
			Button[] butts = new Button[3];
			int butlen = 0;

			switch( buttons )
			{
				// Abort Retry Ignore
				case MessageBoxButtons.AbortRetryIgnore:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.Abort;
					butts[0].Text = STR_ABORT;

					butts[1] = new Button();
					butts[1].DialogResult = DialogResult.Retry;
					butts[1].Text = STR_RETRY;

					butts[2] = new Button();
					butts[2].DialogResult = DialogResult.Ignore;
					butts[2].Text = STR_IGNORE;

					butlen = 3;

					// Enter picks Retry and Escape picks Ignore.
					this.CancelButton = butts[2];
					this.AcceptButton = butts[1];

					break;

				// Ok
				case MessageBoxButtons.OK:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.OK;
					butts[0].Text = STR_OK;

					// With a single button, both Enter and Escape close the box with OK.
					this.CancelButton = butts[0];
					this.AcceptButton = butts[0];

					butlen = 1;

					break;

				// Ok Cancel
				case MessageBoxButtons.OKCancel:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.OK;
					butts[0].Text = STR_OK;

					butts[1] = new Button();
					butts[1].DialogResult = DialogResult.Cancel;
					butts[1].Text = STR_CANCEL;

					butlen = 2;

					this.AcceptButton = butts[0];
					this.CancelButton = butts[1];

					break;

				// Retry Cancel
				case MessageBoxButtons.RetryCancel:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.Retry;
					butts[0].Text = STR_RETRY;

					butts[1] = new Button();
					butts[1].DialogResult = DialogResult.Cancel;
					butts[1].Text = STR_CANCEL;

					this.AcceptButton = butts[0];
					this.CancelButton = butts[1];

					butlen = 2;

					break;

				// Yes No
				case MessageBoxButtons.YesNo:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.Yes;
					butts[0].Text = STR_YES;

					butts[1] = new Button();
					butts[1].DialogResult = DialogResult.No;
					butts[1].Text = STR_NO;

					this.AcceptButton = butts[0];
					this.CancelButton = butts[1];

					butlen = 2;

					break;

				// Yes No Cancel
				case MessageBoxButtons.YesNoCancel:
					butts[0] = new Button();
					butts[0].DialogResult = DialogResult.Yes;
					butts[0].Text = STR_YES;

					butts[1] = new Button();
					butts[1].DialogResult = DialogResult.No;
					butts[1].Text = STR_NO;

					butts[2] = new Button();
					butts[2].DialogResult = DialogResult.Cancel;
					butts[2].Text = STR_CANCEL;

					this.AcceptButton = butts[0];
					this.CancelButton = butts[2];

					butlen = 3;

					break;
			}

			// Each button takes 1.3 times the first button's width, gap included, and the row is
			// centred on that total; for a width of 75 the step is 98, so three buttons span 294
			// and start at (429 - 294) / 2 = 67.
			int margin = (Width - butlen * Convert.ToInt32(butts[0].Width * 1.3)) / 2;
			for( int i = 0; i < butlen; ++i )
			{
				// Добавляем кнопку к форме, над рамкой
				this.Controls.Add(butts[i]);
				// The border is docked to fill the form, so each button must be brought in front
				// of it to stay visible.
				butts[i].BringToFront();
				// и устанавливаем её положение
				butts[i].Left = margin;
				// Fixed row just below the message label, which ends at 65.
				butts[i].Top = 68;
				margin += Convert.ToInt32(butts[0].Width * 1.3);
			}
		}

		#region Дефолтный код формы
		private System.Windows.Forms.Label lblMessage;
		private System.ComponentModel.IContainer components;
		private Border border1;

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

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.border1 = new Border();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lblMessage.Location = new System.Drawing.Point(12, 18);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(405, 47);
			this.lblMessage.TabIndex = 1;
			this.lblMessage.Text = "Это офигенно длинное предложжение построено специально для тестирования того, чт" +
				"о может влезть  вданное окно сообщений. на этом моя фантазия исчерпывается. макс" +
				"имально можно разместить тир строки";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// border1
			// 
			this.border1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(97)), ((System.Byte)(97)), ((System.Byte)(97)));
			this.border1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.border1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.border1.Location = new System.Drawing.Point(0, 0);
			this.border1.MinimizedBox = false;
			this.border1.Name = "border1";
			this.border1.ShowCaption = true;
			this.border1.Size = new System.Drawing.Size(429, 105);
			this.border1.Sizeable = false;
			this.border1.TabIndex = 10000;
			this.border1.TabStop = false;
			// 
			// MessageBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(429, 105);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.border1);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(27)), ((System.Byte)(75)), ((System.Byte)(76)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximumSize = new System.Drawing.Size(429, 300);
			this.Name = "MessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Message";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
