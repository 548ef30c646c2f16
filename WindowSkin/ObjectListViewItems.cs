/*
 * An ArrayList under its own type name, adding no members.
 */
using System.Collections;

namespace WindowSkin
{
	public class ObjectListViewItems : ArrayList
	{
		public ObjectListViewItems()
		{
		}
	}
} 
