/*
 * Holds one static table of eleven pale sand shades that darken from index 0 to index 9, with
 * index 10 a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class LightSandSkin
	{
		public LightSandSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(252,250,244),
			Color.FromArgb(246,240,228),
			Color.FromArgb(236,226,206),
			Color.FromArgb(220,204,176),
			Color.FromArgb(190,168,134),
			Color.FromArgb(164,140,106),
			Color.FromArgb(138,114,82),
			Color.FromArgb(118,96,68),
			Color.FromArgb(96,76,52),
			Color.FromArgb(68,52,36),
			Color.FromArgb(82,64,44)
		};
	}
}
