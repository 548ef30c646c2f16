#region Using directives

using System.Drawing;
using System.Windows.Forms;
#endregion

// to create your own ControlPainter copy this file and change DrawControl methods, place file to your own namespace
namespace WindowSkin
{
	/// <summary>
	/// Helper class with methods to draw controls like buttons, windows on graphics.
	/// </summary>
	public class ControlPainter
	{
		/// <summary>
		/// The rectangle is passed by value, so the insets made here never affect the caller's
		/// rectangle.
		/// </summary>
		public static void DrawInnerPanelBorder(Graphics gr, Rectangle rect)
		{
			// custom border colors
			gr.DrawRectangle(new Pen(Palette.Colors[0]), rect);
			// Each pass shrinks the rectangle toward the top-left. This gives one light and one
			// dark edge, a sunken look.
			rect.Width -= 1;
			rect.Height -= 1;
			gr.DrawRectangle(new Pen(Palette.Colors[5]), rect);
			rect.Offset(1, 1);
			rect.Width -= 1;
			rect.Height -= 1;
			gr.DrawRectangle(new Pen(Palette.Colors[2]), rect);
			rect.Width -= 1;
			rect.Height -= 1;
			// The last two lines cover only the top and left edges, which deepens the inset there.
			gr.DrawLine(new Pen(Palette.Colors[7]), rect.Left, rect.Top, rect.Left + rect.Width, rect.Top);
			gr.DrawLine(new Pen(Palette.Colors[7]), rect.Left, rect.Top, rect.Left, rect.Top + rect.Height);
			rect.Offset(1, 1);
		}
		/// <summary>
		/// The fill comes first, so the border lines are drawn on top of it.
		/// </summary>
		public static void DrawInnerPanel(Graphics gr, Rectangle rect, Color backColor)
		{
			// custom draw method
			gr.FillRectangle(new SolidBrush(backColor), rect);
			ControlPainter.DrawInnerPanelBorder(gr, rect);
		}
		public static void DrawFocusBorder(Graphics gr, Rectangle rect)
		{
			// custom border
			gr.DrawRectangle(new Pen(Palette.Colors[9]), rect);
		}
		/// <summary>
		/// In both states the face is filled inside a 3 px inset. For example, a 20x10 rectangle is
		/// filled 14x4 at (3,3). When down, the bevel uses other shades and there is one less ring.
		/// </summary>
		public static void DrawButton(Graphics gr, Rectangle rect, bool down)
		{
			// draw button
			if (!down)
			{
				// custom draw method
				gr.DrawRectangle(new Pen(Palette.Colors[10]), rect.Left, rect.Top, rect.Width - 1, rect.Height - 1); // left and top border
				gr.DrawRectangle(new Pen(Palette.Colors[6]), rect.Left + 1, rect.Top + 1, rect.Width - 3, rect.Height - 3);
				gr.DrawRectangle(new Pen(Palette.Colors[3]), rect.Left + 1, rect.Top + 1, rect.Width - 4, rect.Height - 4);
				gr.DrawRectangle(new Pen(Palette.Colors[5]), rect.Left + 2, rect.Top + 2, rect.Width - 5, rect.Height - 5);
				gr.DrawRectangle(new Pen(Palette.Colors[2]), rect.Left + 2, rect.Top + 2, rect.Width - 6, rect.Height - 6);
				rect.Offset(3, 3);
				rect.Size = new Size(rect.Width - 6, rect.Height - 6);
				gr.FillRectangle(new SolidBrush(Palette.Colors[8]), rect);
			}
			else
			{
				// custom draw method
				gr.DrawRectangle(new Pen(Palette.Colors[10]), rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
				gr.DrawRectangle(new Pen(Palette.Colors[8]), rect.Left + 1, rect.Top + 1, rect.Width - 3, rect.Height - 3);
				gr.DrawRectangle(new Pen(Palette.Colors[6]), rect.Left + 2, rect.Top + 2, rect.Width - 5, rect.Height - 5);
				rect.Offset(3, 3);
				rect.Size = new Size(rect.Width - 6, rect.Height - 6);
				gr.FillRectangle(new SolidBrush(Palette.Colors[8]), rect);
			}
		}
		/// <summary>
		/// The Graphics is returned still open on the bitmap. The caller owns it and must dispose
		/// it.
		/// </summary>
		public static Graphics DrawButtonUp(Bitmap bitmap)
		{
			// returns graphics with painted button up
			Graphics gr = Graphics.FromImage(bitmap);
			ControlPainter.DrawButton(gr, new Rectangle(0, 0, bitmap.Width, bitmap.Height), false);
			return gr;
		}
		/// <summary>
		/// This works like DrawButtonUp, but draws the pressed state. The caller disposes the
		/// returned Graphics.
		/// </summary>
		public static Graphics DrawButtonDown(Bitmap bitmap)
		{
			// returns graphics with painted button down
			Graphics gr = Graphics.FromImage(bitmap);
			ControlPainter.DrawButton(gr, new Rectangle(0, 0, bitmap.Width, bitmap.Height), true);
			return gr;
		}
	}
}
