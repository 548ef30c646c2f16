/*
 * Holds one finished game: its winner, the remaining-checker count, the cube value and the win
 * type. All four are fixed at construction and exposed read-only, and Clone builds a new instance
 * from the same four values.
 */
using System;
using Ralvoro.Types;

namespace Ralvoro.MatchResults
{
	/// <summary>
	/// Summary description for GameResult.
	/// </summary>
	public class TSolvatoGameResult  : System.ICloneable
	{
		TSolvatoPlayerColor FWinner;
		int FCheckersRemained;
		TSolvatoGameWinType FWinType;
		/// <summary>
		/// The initial 1 is always replaced, since the only constructor assigns the doubler.
		/// </summary>
		byte FDoubler = 1;

		public TSolvatoGameResult(TSolvatoPlayerColor aWinner, int aCheckersRemained, byte aDoubler, TSolvatoGameWinType aWinType)
		{
			FWinType = aWinType;
			FWinner = aWinner;
			FDoubler = aDoubler;
			FCheckersRemained = aCheckersRemained;
		}

		public TSolvatoPlayerColor Winner { get { return FWinner; }}
		public int CheckersRemained { get { return FCheckersRemained; }}
		public byte Doubler { get {return FDoubler; } }
		public bool IsPropose { get {return FWinType == TSolvatoGameWinType.Propose; } }
		public bool IsBackgammon { get {return FWinType == TSolvatoGameWinType.Backgammon; }}
		public TSolvatoGameWinType WinType { get {return FWinType; } }
		public byte WinnerPoints
		{
			get
			{
				// Backgammon triples and gammon doubles the cube value, e.g. cube 4 with a gammon
				// gives 8; every other win type scores the cube value alone.
				switch (FWinType)
				{
					case TSolvatoGameWinType.Backgammon:
						return (byte) (FDoubler * 3);
					case TSolvatoGameWinType.Gammon:
						return (byte) (FDoubler * 2);
					default: 
						return FDoubler;
				}
			}
		}

		public object Clone()
		{
			return new TSolvatoGameResult(FWinner, FCheckersRemained, FDoubler, FWinType);
		}
	}
}
