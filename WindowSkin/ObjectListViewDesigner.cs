using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace WindowSkin
{
    /// <summary>
    /// Class to design time for ObjectListView
    /// </summary>
    public class ObjectListViewDesigner : ControlDesigner
    {
        /// <summary>
        /// Collection of designer action lists for this designer
        /// </summary>
        DesignerActionListCollection actionLists;

        /// <summary>
        /// Gets the collection of designer action lists supported by the component associated with the designer.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is built on first request and then cached, so the designer always
                // returns this same action list.
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new ObjectListViewActionList(this.Component));
                }
                return actionLists;
            }
        }
    }
}
