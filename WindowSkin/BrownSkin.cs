/*
 * Holds one static table of eleven brown shades that darken from index 0 to index 9, with index 10
 * a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class BrownSkin
	{
		public BrownSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(246,238,230),
			Color.FromArgb(234,220,206),
			Color.FromArgb(220,200,180),
			Color.FromArgb(196,168,140),
			Color.FromArgb(160,122,92),
			Color.FromArgb(134,96,68),
			Color.FromArgb(110,76,52),
			Color.FromArgb(92,62,42),
			Color.FromArgb(74,48,32),
			Color.FromArgb(52,34,22),
			Color.FromArgb(64,42,28)
		};
	}
}
