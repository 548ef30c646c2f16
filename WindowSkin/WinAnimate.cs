/*
 * Declares the OnFormMinimized delegate, a void callback that takes plain EventArgs.
 */
using System;
using System.Windows.Forms;

namespace WindowSkin
{
	public delegate void OnFormMinimized(EventArgs e);
}
