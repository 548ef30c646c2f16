/*
 * Supplies the middle blue color table that Palette.Colors returns when CurrentSkin is
 * WindowsSkins.MiddleBlue.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class MiddleBlueSkin
	{
		public MiddleBlueSkin()
		{
		}

		/// <summary>
		/// Palette takes index 0 for text background and index 9 for fore color, so at least ten
		/// entries must stay.
		/// </summary>
		internal static Color[] Colors = new Color[]{
			Color.FromArgb(239,239,239),
			Color.FromArgb(218,218,227),
			Color.FromArgb(200,206,218),
			Color.FromArgb(176,184,203),
			Color.FromArgb(120,133,160),
			Color.FromArgb(99,113,145),
			Color.FromArgb(76,89,124),
			Color.FromArgb(66,79,113),
			Color.FromArgb(53,70,103),
			Color.FromArgb(37,56,85),
			Color.FromArgb(43,58,80)
		};
	}
}
