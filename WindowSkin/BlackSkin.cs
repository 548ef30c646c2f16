/*
 * Holds one static table of eleven grey shades that darken step by step, from a light grey at
 * index 0 to pure black at index 10.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class BlackSkin
	{
		public BlackSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(176,176,176),
			Color.FromArgb(150,150,150),
			Color.FromArgb(128,128,128),
			Color.FromArgb(108,108,108),
			Color.FromArgb(88,88,88),
			Color.FromArgb(70,70,70),
			Color.FromArgb(54,54,54),
			Color.FromArgb(40,40,40),
			Color.FromArgb(28,28,28),
			Color.FromArgb(12,12,12),
			Color.FromArgb(0,0,0)
		};
	}
}
