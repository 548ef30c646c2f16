using System.Drawing;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	/// <summary>
	/// Summary description for ISolvatoFormPainter.
	/// </summary>
	public interface ISolvatoFormPainter : ISolvatoPainter
	{
		/// <summary>
		/// Runtime only!
		/// This method must be called once before any painter is used
		/// </summary>
		/// <param name="aCanvas">The canvas to paint on</param>
		void BeginDraw(Graphics aCanvas);
		/// <summary>
		/// Runtime only!
		/// This method releases all resources coped earlier before the drawings began
		/// </summary>
		void EndDraw();

		/// <summary>
		/// LEFT x-coordinate among parent containers.
		/// </summary>
		int Left
		{
			get; set;
		}
		/// <summary>
		/// TOP y-coordinate among parent containers.
		/// </summary>
		int Top
		{
			get; set;
		}
		/// <summary>
		/// A grapic Canvas onto wich the drawings are made.
		/// </summary>
		Graphics Canvas
		{
			get; set;
		}
		/// <summary>
		/// Returns a white checker
		/// </summary>
		Image GetWhiteChecker
		{
			get;
		}
		/// <summary>
		/// Returns a black checker
		/// </summary>
		Image GetBlackChecker
		{
			get;
		}
	}
}
