/*
 * Holds one static table of eleven neutral greys that darken from index 0 to index 9, with index
 * 10 a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class GreySkin
	{
		public GreySkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(244,244,244),
			Color.FromArgb(228,228,228),
			Color.FromArgb(210,210,210),
			Color.FromArgb(180,180,180),
			Color.FromArgb(140,140,140),
			Color.FromArgb(112,112,112),
			Color.FromArgb(88,88,88),
			Color.FromArgb(72,72,72),
			Color.FromArgb(56,56,56),
			Color.FromArgb(36,36,36),
			Color.FromArgb(46,46,46)
		};
	}
}
