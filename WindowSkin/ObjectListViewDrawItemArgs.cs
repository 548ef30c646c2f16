/*
 * Declares delegates for drawing an item, getting an object's display text for a column index, and
 * item events.
 */
namespace WindowSkin
{
    public delegate void ObjectListViewDrawItem(ObjectListViewDrawItemArgs e);
    public delegate string ObjectListViewGetItemString(object obj, int columnIndex);
    public delegate void ObjectListItemEventHandler(object Sender, ObjectListItemArgs args);
}
