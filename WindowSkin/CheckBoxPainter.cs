using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin
{
    /// <summary>
    /// CheckBoxPainter paints a check in two states: active, disabled.
    /// </summary>
    public class CheckBoxPainter
    {
        /// <summary>
        /// Size of the active check
        /// </summary>
        public const int CheckBoxSize = 13;
 

        //Checkbox 13x13
        static Bitmap bmpChecked = new Bitmap(CheckBoxSize, CheckBoxSize);
        static Bitmap bmpUnchecked = new Bitmap(CheckBoxSize, CheckBoxSize);
        static Bitmap bmpCheckedReadOnly = new Bitmap(CheckBoxSize, CheckBoxSize);
        static Bitmap bmpUncheckedReadOnly = new Bitmap(CheckBoxSize, CheckBoxSize);

        /// <summary>
        /// Paints a checkbox.
        /// </summary>
        public static Bitmap Checked
        {
            get
            {
                return bmpChecked;
            }
        }

        /// <summary>
        /// Paints an empty checkbox.
        /// </summary>
        public static Bitmap Unchecked
        {
            get
            {
                return bmpUnchecked;
            }
        }

        /// <summary>
        /// Paints a disabled checkbox.
        /// </summary>
        public static Bitmap CheckedDisabled
        {
            get
            {
                return bmpCheckedReadOnly;
            }
        }

        /// <summary>
        /// Paints an empty disabled checkbox.
        /// </summary>
        public static Bitmap UncheckedDisabled
        {
            get
            {
                return bmpUncheckedReadOnly;
            }
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static CheckBoxPainter()
        {
            // All four bitmaps are drawn once, here, and every caller gets the same shared
            // instances, so drawing on a returned bitmap changes it for every later caller.
            Graphics grChecked = Graphics.FromImage(bmpChecked);
            Graphics grUnchecked = Graphics.FromImage(bmpUnchecked);

            Graphics grCheckedDisabled = Graphics.FromImage(bmpCheckedReadOnly);
            Graphics grUncheckedDisabled = Graphics.FromImage(bmpUncheckedReadOnly);

            // The enabled and disabled variants share the same frame and differ only in the fill
            // colour: TextBackColor when enabled, BackColor when disabled.
            DrawEmptyCheckbox(grChecked, Palette.TextBackColor);
            DrawEmptyCheckbox(grUnchecked, Palette.TextBackColor);

            DrawEmptyCheckbox(grCheckedDisabled, Palette.BackColor);
            DrawEmptyCheckbox(grUncheckedDisabled, Palette.BackColor);

            // The check is drawn after the frame so that it lies on top of the fill.
            DrawCheck(grChecked);
            DrawCheck(grCheckedDisabled);
        }

        /// <summary>
        /// Draw an empty checkbox.
        /// </summary>
        /// <param name="gr">Graphics object to create the image.</param>
        /// <param name="backColor">Backcolor of the empty checkbox.</param>
        private static void DrawEmptyCheckbox(Graphics gr, Color backColor)
        {
            
            // DrawRectangle covers width + 1 pixels, so 12 x 12 outlines the whole 13 x 13 bitmap
            // (pixels 0 to 12). All four bitmaps are the same size, so measuring bmpChecked fits
            // every one of them.
            Rectangle rect = new Rectangle(0, 0, bmpChecked.Width - 1, bmpChecked.Height - 1);

            gr.DrawRectangle(new Pen(Palette.Colors[0]), rect);
            // Each frame is one pixel narrower than the one before, so the earlier colour survives
            // only on the right and bottom edges. This gives a two-tone bevel for both the outer
            // ring (Colors[0]/Colors[5]) and the inner ring (BackColor/Colors[7]).
            rect.Width--;
            rect.Height--;
            gr.DrawRectangle(new Pen(Palette.Colors[5]), rect);
            rect.Offset(1,1);
            rect.Width--;
            rect.Height--;
            gr.DrawRectangle(new Pen(Palette.BackColor), rect);
            rect.Width--;
            rect.Height--;
            gr.DrawRectangle(new Pen(Palette.Colors[7]), rect);

            // FillRectangle covers exactly its width, so the interior fill is pixels 2 to 10, a 9
            // x 9 area inside both rings.
            rect.Offset(1, 1);
            gr.FillRectangle(new SolidBrush(backColor), rect);

            
        }

        /// <summary>
        /// Draw a check.
        /// </summary>
        /// <param name="gr">Graphics object to create the image.</param>
        private static void DrawCheck(Graphics gr)
        {
            Pen pen = new Pen(Palette.Colors[10]);
            // Two strokes, (3,5)-(5,7)-(9,3), are drawn three times, each pass one pixel lower.
            // This makes a check three pixels thick whose lowest point, (5,9), stays inside the 2
            // to 10 interior.
            Point p1 = new Point(3,5);
            Point p2 = new Point(5,7);
            Point p3 = new Point(9,3);

            gr.DrawLine(pen, p1, p2);
            gr.DrawLine(pen, p2, p3);

            p1.Offset(0,1);
            p2.Offset(0, 1);
            p3.Offset(0, 1);

            gr.DrawLine(pen, p1, p2);
            gr.DrawLine(pen, p2, p3);

            p1.Offset(0, 1);
            p2.Offset(0, 1);
            p3.Offset(0, 1);

            gr.DrawLine(pen, p1, p2);
            gr.DrawLine(pen, p2, p3);  
        }        
    }
}
