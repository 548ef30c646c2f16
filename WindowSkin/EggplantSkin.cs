/*
 * Holds one static table of eleven purple shades that darken from index 0 to index 9, with index
 * 10 a little lighter than index 9.
 */
using System.Drawing;

namespace WindowSkin
{
	internal class EggplantSkin
	{
		public EggplantSkin()
		{
		}

		internal static Color[] Colors = new Color[]{
			Color.FromArgb(246,240,246),
			Color.FromArgb(232,220,234),
			Color.FromArgb(214,196,218),
			Color.FromArgb(184,160,190),
			Color.FromArgb(144,114,152),
			Color.FromArgb(116,86,126),
			Color.FromArgb(92,64,102),
			Color.FromArgb(78,52,88),
			Color.FromArgb(62,40,72),
			Color.FromArgb(42,26,50),
			Color.FromArgb(52,34,62)
		};
	}
}
