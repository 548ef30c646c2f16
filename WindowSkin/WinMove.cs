/*
 * Declares a callback delegate and its event data, which holds a move's start and end points.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WindowSkin
{
	public delegate void OnFormMoved(MoveFormEventArgs e);
	public class MoveFormEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both points start at the origin until they are set.
		/// </summary>
		public Point MoveFrom = new Point(0,0);
		public Point MoveTo = new Point(0,0);
	}
}
