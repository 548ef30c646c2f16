using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WindowSkin
{
    /// <summary>
    /// A simple string list control with a vertical scroll. 
    /// The standard <see cref="ListBox"/> control has graphical issues when Windows Vista Themes are disabled.
    /// To work around these quirks we've created the StringList control. It is compatible with both Windows themes and without. 
    /// <para>The StringList control also makes it possible to have more fine grained control on the element placement and sizes.</para>
    /// </summary>
    [DefaultEvent("OnSelectedIndexChanged")]
    public partial class StringList : UserControl
    {
        
        #region Properties
        /// <summary>
        /// The index of the first visible item in the list.
        /// </summary>
        public int ViewFrom
        {
            get
            {
                return FViewFrom;
            }
            set
            {
                FViewFrom = value;
                // Max is the item count minus the number of whole rows that fit. With 20 items and
                // a height of 136, ListHeight is 122 and 122 / 15 = 8 rows fit, so Max = 12. With
                // 5 items it would be -3.
                sbVertical.Max = Items.Count - ListHeight / FItemHeight;
                // FViewFrom is set before the scroll value, so sbVertical_ValueChanged finds the
                // two equal and does not invalidate a second time.
                sbVertical.Value = FViewFrom;
            }
        }
        private int FViewFrom;
        /// <summary>
        /// The height of the selectable area within the control.
        /// </summary>
        private int ListHeight
        {
            get
            {
                // The default height of 136 gives 122.
                return Height - 14; // two times 7 for: padding border.
            }
        }

        /// <summary>
        /// Contains all the items in the <see cref="StringList"/> control
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true), Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
        public StringCollection Items
        {
            get
            {
                return FItems;
            }
            set
            {
                FItems = value;
            }
        }
        StringCollection FItems = new StringCollection();

        /// <summary>
        /// Set and gets the selected item.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return FSelectedIndex;
            }
            set
            {
                // changed records whether the selection or the view moved; it alone triggers the
                // repaint and the event.
                bool changed = false;
                // protect metod Selected Index
                if (value >= Items.Count)
                {
                    changed = FSelectedIndex != Items.Count - 1;
                    FSelectedIndex = Items.Count - 1;
                }
                else if (value >= (-1))
                {
                    changed = FSelectedIndex != value;
                    FSelectedIndex = value;
                }

                // When the selection is below the last whole visible row, it is scrolled up to
                // become the last row. With 8 rows visible and ViewFrom 0, selecting 10 gives
                // ViewFrom 3.
                if ((ListHeight / FItemHeight) < ((FSelectedIndex - ViewFrom)+1))
                {
                    ViewFrom = (FSelectedIndex - (ListHeight / FItemHeight))+1;
                    // A scroll counts as a change, so the event also fires when only the view
                    // moved.
                    changed = true;
                }
                else if ((FSelectedIndex < ViewFrom) && (FSelectedIndex >= 0))
                {
                    ViewFrom = FSelectedIndex;
                    changed = true;
                }
                else if ((ListHeight / FItemHeight) >= Items.Count)
                {
                    ViewFrom = 0;
                }
                else
                {
                    // Reassigning runs the setter again, which recomputes the scroll bar's Max for
                    // the current item count.
                    ViewFrom = ViewFrom;
                }
                if (changed)
                {
                    Invalidate();
                    if (OnSelectedIndexChanged != null)
                    {
                        OnSelectedIndexChanged(this, new EventArgs());
                    }
                }
                
            }
        }

        private int FSelectedIndex = -1;

        /// <summary>
        /// The height of each item in the list. This involves both font size and pading in the item.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                return FItemHeight;
            }
            set
            {
                FItemHeight = value;
                Invalidate();
            }
        }

        private int FItemHeight = 15;

        /// <summary>
        /// The visibility of the vertical scroll bar.
        /// </summary>
        public bool VerticalScrollVisible
        {
            get
            {
                return sbVertical.Visible;
            }

            set
            {
                sbVertical.Visible = value;
            }
        }

        #endregion

        #region Constructorm inialization and events

        /// <summary>
        /// Constructor
        /// </summary>
        public StringList()
        {
            this.BackColor = Palette.TextBackColor;

            InitializeComponent();
            // This must come after InitializeComponent, because the ViewFrom setter uses
            // sbVertical.
            ViewFrom = 0;

            SetStyle(ControlStyles.Selectable, true);
            // With Opaque and AllPaintingInWmPaint set, no background is erased, so DrawStringList
            // must paint every pixel itself.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.TabStop = true;
        }

        /// <summary>
        /// Handles the mouse down event on the string list control. Determines witch item was pressed and selects it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The 7-pixel top padding is removed before dividing. Y = 40 with 15-pixel rows gives
            // row 2 below ViewFrom. Clicks below the last item clamp to it through the
            // SelectedIndex setter.
            SelectedIndex = ViewFrom + ((e.Y - 7) / FItemHeight);
        }

        /// <summary>
        /// Recalculates size and position of various internal controls.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The scroll bar sits 7 pixels inside the top and right edges and is exactly as tall
            // as the list area.
            sbVertical.Location = new Point(Width - 7 - sbVertical.Width, 7);
            sbVertical.Height = ListHeight;
        }

        #endregion

        #region Drawing Code

        private void DrawStringList()
        {
            // This paints straight onto the window at once, outside the normal paint cycle.
            using (Graphics gr = Graphics.FromHwnd(Handle))
            {
                DrawStringList(gr);
            }
        }

        /// <summary>
        /// Paints all visible items on the control.
        /// </summary>
        /// <param name="graphic">The graphics layer onto witch this control will draw</param>
        private void DrawStringList(Graphics graphic)
        {
            // Everything is drawn into an off-screen bitmap first, then copied to the target in a
            // single DrawImage.
            Bitmap picture = new Bitmap(this.Width, this.Height);
            // Create a graphics object from the image.
            Graphics gr = Graphics.FromImage(picture);
            SolidBrush foreBrush = new SolidBrush(Palette.ForeColor);
            SolidBrush backBrush = new SolidBrush(Palette.TextBackColor);
            StringFormat format = new StringFormat();
            
            try
            {
                Rectangle rect = new Rectangle(7, 7, this.Width - 14, FItemHeight);
                // Draw a background for the control
                gr.FillRectangle(backBrush, this.ClientRectangle);

                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;

                for (int i = ViewFrom; i < Items.Count; i++)
                {
                    // Drawing stops once a row would start below the bottom padding; a partly
                    // visible last row is still drawn.
                    if ((rect.Top) > (this.Height - 7))
                    {
                        return;
                    }

                    if (i == FSelectedIndex)
                    {
                        // The selected row is drawn with inverted colours.
                        gr.FillRectangle(foreBrush, rect);
                        gr.DrawString(FItems[i], Font, backBrush, rect, format);
                    }
                    else
                    {
                        gr.DrawString(FItems[i], Font, foreBrush, rect, format);
                    }

                    rect.Offset(0,FItemHeight);
                }
            }
            finally
            {

                // Because this is in finally, the image is still copied after the early return in
                // the loop.
                graphic.DrawImage(picture, 0, 0, this.Width, this.Height);
                gr.Dispose();
                picture.Dispose();
                foreBrush.Dispose();
                backBrush.Dispose();
                format.Dispose();
            }
        }

        /// <summary>
        /// Repaint the control on the visual layer.
        /// </summary>
        /// <param name="e">Graphics information on what should be repainted where.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            DrawStringList(e.Graphics);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {

            // The SelectedIndex setter clamps Down at the last item. The key is always passed on
            // to the base class as well.
            if (keyData == Keys.Down)
            {
                SelectedIndex++;
                DrawStringList();
            }

            // Up stops at index 0, so the keyboard never clears the selection to -1.
            if (keyData == Keys.Up && SelectedIndex > 0)
            {
                SelectedIndex--;
                DrawStringList();
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Events        
        /// <summary>
        /// Event when element is selected
        /// </summary>
        public event EventHandler OnSelectedIndexChanged;
        #endregion

        /// <summary>
        /// User clicked somewhere on the scroll bar. The displayed items in the list changes position.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sbVertical_ValueChanged(object sender, EventArgs e)
        {
            // When the value was just set by ViewFrom, the two are already equal and nothing is
            // redrawn.
            if (sbVertical.Value!=FViewFrom)
            {
                FViewFrom = sbVertical.Value;
                Invalidate();
            }
        }

        
    }
    
}
