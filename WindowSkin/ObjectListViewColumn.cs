/*
 * Describes the columns of an object list view and groups them into a list that the designer edits
 * with ColumnsEditor. Each column holds width, header text, alignment, visibility, sorting and
 * formatting settings. The list adds a lookup by column name next to the usual lookup by position.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

namespace WindowSkin
{
    public class ObjectListViewColumn
    {
        /// <summary>
        /// Each DefaultValue here matches what the constructor assigns, so the designer only saves
        /// values that differ from it; change both together.
        /// </summary>
        [DefaultValue(100)]
        public int Width
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Text has no DefaultValue, so the designer always saves it, including the constructor's
        /// "Column Header".
        /// </summary>
        [Localizable(true)]
        public string Text
        {
            get;
            set;
        }

        [DefaultValue(false)]
        public bool ConvertValueString
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool Sortable
        {
            get;
            set;
        }

        [DefaultValue(StringAlignment.Center)]
        public StringAlignment Alignment
        {
            get;
            set;
        }

        [DefaultValue(StringAlignment.Near)]
        public StringAlignment TextAlignment
        {
            get;
            set;
        }

        /// <summary>
        /// Each read builds a new StringFormat, which is IDisposable and owned by the caller.
        /// Horizontal placement comes from Alignment, vertical placement is always centered, and
        /// TextAlignment is not used.
        /// </summary>
        [Browsable(false)]
        public StringFormat StringFormat
        {
            get
            {
                StringFormat sf = new StringFormat();
                sf.Alignment = Alignment;
                sf.LineAlignment = StringAlignment.Center;
                return sf;
            }
        }

        [DefaultValue(true)]
        public bool Visible
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool TruncHeaderText
        {
            get;
            set;
        }

        public string FormatString
        {
            get;
            set;
        }


        public int MaxColumnWidth = -1;

        public ObjectListViewColumn()
        {
            Width = 100;
            ConvertValueString = false;
            Name = "";
            Text = "Column Header";
            Alignment = StringAlignment.Center;
            TextAlignment = StringAlignment.Near;
            Visible = true;
            TruncHeaderText = true;
            FormatString = "";
            Sortable = true;

        }
    }

    /// <summary>
    /// The designer opens ColumnsEditor when this collection is edited in a property grid.
    /// </summary>
    [Editor(typeof(ColumnsEditor), typeof(UITypeEditor))]
    public class ObjectListViewColumns : List<ObjectListViewColumn>
    {
        /// <summary>
        /// Hides List's indexer and only forwards to it, so range checks and exceptions stay the
        /// same.
        /// </summary>
        public new ObjectListViewColumn this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
            }
        }
        /// <summary>
        /// Scans the list in order and returns the first column whose Name equals name exactly, or
        /// null if none match. Because new columns get an empty Name, looking up "" returns the
        /// first unnamed column.
        /// </summary>
        public ObjectListViewColumn this[string name]
        {
            get
            {
                foreach (ObjectListViewColumn item in this)
                {
                    if (item.Name == name)
                        return item;
                }

                return null;
            }
        }
    }
}
