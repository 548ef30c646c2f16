/*
 * Checks each typed printable character against the text it would produce. Control keys such as
 * backspace skip the check, and a rejected key is marked handled before the base handler runs.
 */
using System.Windows.Forms;

namespace WindowSkin
{
	/// <summary>
	/// Skinned text box; with TextType Integer it takes only an optional sign and digits.
	/// </summary>
	public class TextBox : System.Windows.Forms.TextBox
	{
		public enum TextTypes
		{
			Text,
			Integer
		}

		public TextTypes TextType { get; set; }

		public TextBox()
		{
			BorderStyle = BorderStyle.FixedSingle;
			BackColor = Palette.TextBackColor;
			ForeColor = Palette.ForeColor;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (TextType == TextTypes.Integer && !char.IsControl(e.KeyChar) && !IsIntegerText(e.KeyChar))
				e.Handled = true;
			base.OnKeyPress(e);
		}

		private bool IsIntegerText(char aChar)
		{
			// Builds the text as it would be once the key replaces the selection: typing '5' at
			// position 0 of "-3" gives "5-3", which is rejected because the '-' is no longer at
			// index 0.
			string text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, aChar.ToString());
			for (int i = 0; i < text.Length; i++)
				if (!char.IsDigit(text[i]) && !(i == 0 && (text[i] == '-' || text[i] == '+')))
					return false;
			return true;
		}
	}
}
