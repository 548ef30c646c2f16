/*
 * Declares the rules a board delegates to: its rules type, a start position, finding a move for
 * two dice between two positions, and checks for further movement and taking checkers off.
 */
using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	/// <summary>
	/// Summary description for ISolvatoRules.
	/// </summary>
	public interface ISolvatoRules
	{
		RulesType RulesType
		{
			get; 
		}
		ISolvatoBoardPosition StartPosition();
		/// <summary>
		/// TSolvatoBoard reads a null result as no move linking the two positions for these dice.
		/// </summary>
		TSolvatoMove FindMove (
			byte aDie1 , byte aDie2 , 
			TSolvatoPlayerColor anActivePlayerId,
			ISolvatoBoardPosition aPositionFrom,
			ISolvatoBoardPosition aPositionTo);
		bool StillCanDoMovement ( TSolvatoMove move , ISolvatoBoardPosition aBoardPosition);
		bool CanOffChecker( ISolvatoBoardPosition aPosition, TSolvatoPlayerColor aPlayerId);
	}
}
