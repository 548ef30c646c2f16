/*
 * Declares the drawing calls for the board, the rate die with its owner, last owner and rate, move
 * markers under a rules type, and two dice on one side.
 */
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	/// <summary>
	/// Summary description for ISolvatoPainter.
	/// </summary>
	public interface ISolvatoPainter
	{
		void DrawBoard ();
		void DrawRateDie (TSolvatoPlayerColor anOwner,TSolvatoPlayerColor aLastOwner,int aRate);
		/// <summary>
		/// This DrawBoard overload takes the same owner, last owner and rate arguments as
		/// DrawRateDie.
		/// </summary>
		void DrawBoard(TSolvatoPlayerColor anOwner,TSolvatoPlayerColor aLastOwner,int aRate);
		void DrawMarkers (TSolvatoMoveMove aMove, RulesType aRules);
		void DrawDice(byte aDie1 , byte aDie2, TSolvatoSide aSide);
	}
}
