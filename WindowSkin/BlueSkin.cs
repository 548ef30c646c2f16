/*
 * Holds one static table of eleven blue shades that darken from index 0 to index 9, with index 10
 * a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class BlueSkin
	{
		public BlueSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(236,242,250),
			Color.FromArgb(214,226,242),
			Color.FromArgb(190,208,232),
			Color.FromArgb(150,178,216),
			Color.FromArgb(104,140,192),
			Color.FromArgb(72,108,166),
			Color.FromArgb(50,82,140),
			Color.FromArgb(38,66,120),
			Color.FromArgb(28,52,98),
			Color.FromArgb(18,36,72),
			Color.FromArgb(24,44,84)
		};
	}
}
