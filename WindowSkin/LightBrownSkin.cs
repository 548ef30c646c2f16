/*
 * Supplies the light brown color table that Palette.Colors returns when CurrentSkin is
 * WindowsSkins.LightBrown.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class LightBrownSkin
	{
		public LightBrownSkin()
		{
		}

		/// <summary>
		/// Keep eleven entries in this order, since Palette reads indexes 0, 1, 2, 5, 7 and 9 for
		/// its named colors.
		/// </summary>
		internal static Color[] Colors = new Color[]{
			Color.FromArgb(250,249,251),
			Color.FromArgb(239,232,233),
			Color.FromArgb(233,218,223),
			Color.FromArgb(220,193,201),
			Color.FromArgb(178,130,145),
			Color.FromArgb(160,105,121),
			Color.FromArgb(137,79,93),
			Color.FromArgb(123,68,83),
			Color.FromArgb(112,54,71),
			Color.FromArgb(91,37,57),
			Color.FromArgb(86,43,62)
		};
	}
}
