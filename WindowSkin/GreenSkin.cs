/*
 * Holds one static table of eleven blue-green shades that darken from index 0 to index 9, with
 * index 10 a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class GreenSkin
	{
		public GreenSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(240,246,246),
			Color.FromArgb(222,232,233),
			Color.FromArgb(197,212,214),
			Color.FromArgb(160,184,186),
			Color.FromArgb(112,146,149),
			Color.FromArgb(80,122,125),
			Color.FromArgb(54,98,101),
			Color.FromArgb(42,82,85),
			Color.FromArgb(32,66,68),
			Color.FromArgb(20,46,48),
			Color.FromArgb(26,56,58)
		};
	}
}
