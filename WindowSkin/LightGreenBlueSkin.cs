/*
 * Supplies the green-blue color table that Palette.Colors returns when CurrentSkin is
 * WindowsSkins.LightGreenBlue.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class LightGreenBlueSkin
	{
		public LightGreenBlueSkin()
		{
		}

		/// <summary>
		/// Entries run from near-white to dark, and Palette maps them by index, so reordering
		/// changes which part of a window gets each color.
		/// </summary>
		internal static Color[] Colors = new Color[]{
			Color.FromArgb(247,249,248),
			Color.FromArgb(232,235,239),
			Color.FromArgb(218,227,233),
			Color.FromArgb(193,208,220),
			Color.FromArgb(130,157,178),
			Color.FromArgb(105,135,160),
			Color.FromArgb(79,108,137),
			Color.FromArgb(68,97,123),
			Color.FromArgb(54,86,112),
			Color.FromArgb(37,71,91),
			Color.FromArgb(43,73,86)
		};
	}
}
