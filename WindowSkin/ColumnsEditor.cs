using System;
using System.ComponentModel.Design;

namespace WindowSkin
{
    /// <summary>
    /// Utility class to edit columns of ObjectListView
    /// </summary>
    class ColumnsEditor : CollectionEditor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type of class</param>
        public ColumnsEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Get text to display in design window
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected override string GetDisplayText(object value)
        {
            ObjectListViewColumn column = value as ObjectListViewColumn;
            // Items that are not ObjectListViewColumn keep the base editor's text.
            string s = base.GetDisplayText(value);

            if (column != null)
            {
                s = column.Name;
            }
            
            return s;
        }

        /// <summary>
        /// Create data
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        protected override object CreateInstance(Type itemType)
        {
            object column = null;                        

            // The match is on the full type name as a string, so renaming or moving the class
            // makes this return null for every type.
            if (itemType.FullName == "WindowSkin.ObjectListViewColumn")
            {
                // Context.Instance must be an ObjectListView or an ObjectListViewActionList,
                // otherwise list is still null when Add is called.
                ObjectListViewColumns list = null;
                if (this.Context.Instance is ObjectListView)
                {
                    list = ((ObjectListView)this.Context.Instance).Columns;
                }
                if (this.Context.Instance is ObjectListViewActionList)
                {
                    list = ((ObjectListViewActionList)this.Context.Instance).Columns;
                }

                // The new column is put into the control's collection as soon as it is created.
                column = new ObjectListViewColumn();
                list.Add((ObjectListViewColumn)column);
            }

            return column;
        }
    }
}
