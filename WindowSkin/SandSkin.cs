/*
 * Holds one static table of eleven sand shades that darken from index 0 to index 9, with index 10
 * a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class SandSkin
	{
		public SandSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(250,244,236),
			Color.FromArgb(240,228,214),
			Color.FromArgb(224,203,189),
			Color.FromArgb(204,176,156),
			Color.FromArgb(170,138,114),
			Color.FromArgb(144,112,90),
			Color.FromArgb(118,88,68),
			Color.FromArgb(100,72,54),
			Color.FromArgb(80,56,42),
			Color.FromArgb(56,38,28),
			Color.FromArgb(68,48,36)
		};
	}
}
