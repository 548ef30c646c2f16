/*
 * Picks the active color table from a shared static skin setting and turns fixed positions in it
 * into named colors. Every read of Colors or a named color follows CurrentSkin at that moment, so
 * changing the skin changes the result on the next read.
 */
using System.Drawing;

namespace WindowSkin
{
	public enum WindowsSkins
	{
		Blue,		
		Brown,
		Green,
		Grey,
		Sand,
		LightSand,
		Eggplant,
		LightBlue,		
		LightGreenBlue,
		MiddleBlue,
		LightBrown,
		Black
	}

	public class Palette
	{
		/// <summary>
		/// Static and shared by all callers, and changing it raises no event, so controls pick up a
		/// new skin only when they next read a color.
		/// </summary>
		public static WindowsSkins CurrentSkin = WindowsSkins.Green;

		public Palette()
		{
		}

		/// <summary>
		/// Integer division splits the width into equal swatches, so some width can stay unpainted:
		/// a width of 100 with 11 colors gives 9-pixel swatches covering 99 pixels.
		/// </summary>
		public static void DrawPalette(Graphics gr,Rectangle rect)
		{
			int colorsCount = Colors.Length;
			// Returning here avoids dividing by zero when the table is empty.
			if(colorsCount == 0)
				return;

			int colorWidth = (int)rect.Width / colorsCount;
			Rectangle colorRect = new Rectangle(rect.Left,rect.Top,colorWidth,rect.Height);

			int i;
			for(i=0;i<colorsCount;i++)
			{
				using(SolidBrush brush = new SolidBrush(Colors[i]))
					gr.FillRectangle(brush,colorRect);
				colorRect.Offset(colorWidth,0);
			}
		}
		/// <summary>
		/// A skin value outside the enum, for example one cast from an int, falls back to the Blue
		/// table.
		/// </summary>
		public static Color[] Colors
		{
			get
			{
				switch(CurrentSkin)
				{
					case WindowsSkins.Blue:
						return BlueSkin.Colors;

					case WindowsSkins.Brown:
						return BrownSkin.Colors;

					case WindowsSkins.Green:
						return GreenSkin.Colors;

					case WindowsSkins.Grey:
						return GreySkin.Colors;

					case WindowsSkins.Sand:
						return SandSkin.Colors;

					case WindowsSkins.LightSand:
						return LightSandSkin.Colors;

					case WindowsSkins.Eggplant:
						return EggplantSkin.Colors;

					case WindowsSkins.LightBlue:
						return LightBlueSkin.Colors;

					case WindowsSkins.MiddleBlue:
						return MiddleBlueSkin.Colors;

					case WindowsSkins.LightGreenBlue:
						return LightGreenBlueSkin.Colors;

					case WindowsSkins.LightBrown:
						return LightBrownSkin.Colors;

					case WindowsSkins.Black:
						return BlackSkin.Colors;

					default:
						return BlueSkin.Colors;
				}				
			}
		}

		/// <summary>
		/// The named colors read fixed indexes up to 9, so every skin table needs at least ten
		/// entries.
		/// </summary>
		public static Color TextBackColor
		{
			get
			{
				return Colors[0];
			}
		}

		public static Color TextReadOnlyBC
		{
			get
			{
				return Colors[1];
			}
		}

		public static Color BackColor
		{
			get
			{
				return Colors[2];
			}
		}

		public static Color ForeColor
		{
			get
			{
				return Colors[9];
			}
		}

		public static Color DisabledForeColor
		{
			get
			{
				return Colors[7];
			}
		}

		public static Color CaptionColor
		{
			get
			{
				return Colors[0];
			}
		}

		public static Color ActiveCaptionColor
		{
			get
			{
				return Colors[0];
			}
		}
		

		public static Color DisabledCaptionColor
		{
			get
			{
				return Colors[5];
			}
		}
	}
}
