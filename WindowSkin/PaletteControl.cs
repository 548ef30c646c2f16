using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin
{
    public partial class PaletteControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PaletteControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Draw palette on visual control
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The palette fills the whole client area, redrawn on every paint.
            Palette.DrawPalette(e.Graphics, this.ClientRectangle);
        }

        /// <summary>
        /// Get the colors along the middle row of a picture file
        /// </summary>
        /// <param name="pathToPicture"></param>
        /// <returns></returns>
        public static Color[] PaletteFromPicture(string pathToPicture)
        {
            List<Color> colors = new List<Color>();

            try
            {
                Bitmap bigloader = new Bitmap(pathToPicture);
                // Only the middle row is sampled; for an image 10 pixels high that is row 5.
                int height = bigloader.Height / 2;
                Color currentColor = Color.Empty;
                // Create a graphics object from the image.
                Graphics gr = Graphics.FromImage(bigloader);

                // Get colors
                for (int x = 0; x < bigloader.Width; x++)
                {
                    // A colour is added only when it differs from the previous pixel, so runs of
                    // one colour collapse to a single entry. A row red, red, blue, red gives red,
                    // blue, red. The first pixel is always added, since it never equals
                    // Color.Empty.
                    if (currentColor != bigloader.GetPixel(x, height))
                    {
                        currentColor = bigloader.GetPixel(x, height);
                        colors.Add(currentColor);
                    }
                }                                
                // The file is let go as soon as its row is read.
                gr.Dispose();
                bigloader.Dispose();
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or one that is not an image, returns null
                // instead of an empty array.
                return null;
            }

            return colors.ToArray();
        }
    }
}
