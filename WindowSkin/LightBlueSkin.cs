/*
 * Supplies the light blue color table that Palette.Colors returns when CurrentSkin is
 * WindowsSkins.LightBlue.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class LightBlueSkin
	{
		public LightBlueSkin()
		{
		}

		/// <summary>
		/// Order matters because Palette reads by position: index 0 is text background, 2 is back
		/// color and 9 is fore color.
		/// </summary>
		internal static Color[] Colors = new Color[]{
			Color.FromArgb(248,248,248),
			Color.FromArgb(234,234,240),
			Color.FromArgb(220,225,234),
			Color.FromArgb(197,205,222),
			Color.FromArgb(136,151,181),
			Color.FromArgb(112,128,164),
			Color.FromArgb(86,101,141),
			Color.FromArgb(75,90,128),
			Color.FromArgb(60,79,117),
			Color.FromArgb(42,64,96),
			Color.FromArgb(49,66,91)
		};
	}
}
