using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace WindowSkin
{
    /// <summary>
    /// Class to edit ObjectListView in design mode
    /// </summary>
    public class ObjectListViewActionList : DesignerActionList
    {
        /// <summary>
        /// This is null when the component is not an ObjectListView, because the constructor uses
        /// an 'as' cast.
        /// </summary>
        ObjectListView FListView;

        /// <summary>
        /// Get property description by name
        /// </summary>
        /// <param name="name">Name of the property</param>
        /// <returns></returns>
        private PropertyDescriptor GetPropertyByName(string name)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(FListView)[name];
            if (prop == null)
            {
                // The property name is passed as the parameter name of the exception.
                throw new ArgumentException("Property not found", name);
            }
            return prop;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="component">Control associated whit this class</param>
        public ObjectListViewActionList(IComponent component) : base(component)
        {            
            FListView = component as ObjectListView;            
        }

        /// <summary>
        /// Array of colums in ObjectListView
        /// </summary>
        public ObjectListViewColumns Columns
        {
            get { 
                return FListView.Columns; 
            }
            set
            {
                // Writing through the PropertyDescriptor lets the designer see the change, which a
                // direct assignment to FListView.Columns would not.
                PropertyDescriptor prop = GetPropertyByName("Columns");
                prop.SetValue(FListView, value);
            }
        }
    }    
}
