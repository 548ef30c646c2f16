/*
 * Scores a match between Black and White from its list of game results, producing small match
 * points, international match points and a split of 30 victory points. GetMatchSummary dispatches
 * on the method type. Each 30-point method turns every game into small match points through
 * SmallMatchPoints.GetSMP, aggregates them per side in its own way, and converts the margin with
 * InternationalMatchPoints.GetIMP and then VictoryPoints.GetVP30. The side with the larger total
 * gets that value and the other side gets the rest of 30.
 */
using System;
using Ralvoro.Types;

namespace Ralvoro.MatchResults
{
	/// <summary>
	/// Summary description for TSolvatoPlayerResult.
	/// </summary>
	public class TSolvatoPlayerResult
	{
		/// <summary>
		/// Victory points
		/// </summary>
		public int VP;
		/// <summary>
		/// International match points
		/// </summary>
		public int IMP;
		/// <summary>
		/// Small match points
		/// </summary>
		public int SMP;

		public TSolvatoPlayerResult()
		{
		}
	}

	/// <summary>
	/// Summary description for TSolvatoMatchResults.
	/// </summary>
	public class TSolvatoMatchResults
	{
		/// <summary>
		/// Both sides' results are allocated up front, and the properties return these same
		/// instances, so the scoring methods accumulate straight into them starting from zero.
		/// </summary>
		TSolvatoPlayerResult FBlack = new TSolvatoPlayerResult();
		TSolvatoPlayerResult FWhite = new TSolvatoPlayerResult();

		public TSolvatoMatchResults()
		{
		}

		public TSolvatoPlayerResult Black { get { return FBlack; }}
		public TSolvatoPlayerResult White { get { return FWhite; }}

		/// <summary>
		/// Returns null when aResultType matches no case, such as an integer cast outside the
		/// defined values.
		/// </summary>
		public static TSolvatoMatchResults GetMatchSummary (TSolvatoMatchResultMethodType aResultType,
							int aMatchLength, TSolvatoGameResult [] aGameResults)
		{
			switch (aResultType)
			{
				case TSolvatoMatchResultMethodType.Method1Points20:
					return GetResultMethod1Points20(aMatchLength, aGameResults);
				case TSolvatoMatchResultMethodType.Method2Points20:
					return GetResultMethod2Points20(aMatchLength, aGameResults);
				case TSolvatoMatchResultMethodType.Method3Points20:
					return GetResultMethod2Points20(aMatchLength, aGameResults);	// NOTE: This is not a typo - method 3 is not implemented yet
				case TSolvatoMatchResultMethodType.Method1Points30:
					return GetResultMethod1Points30(aMatchLength, aGameResults);
				case TSolvatoMatchResultMethodType.Method2Points30:
					return GetResultMethod2Points30(aMatchLength, aGameResults);
				case TSolvatoMatchResultMethodType.Method3Points30:
					return GetResultMethod3Points30(aMatchLength, aGameResults);
			}
			return null;
		}

		private static TSolvatoMatchResults GetResultMethod1Points30(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{
			TSolvatoMatchResults Results = new TSolvatoMatchResults();
			// A null or empty list yields every field zero, whereas a non-empty list with equal
			// totals gets a 15/15 split.
			if (aGameResults == null || aGameResults.Length==0)
			{
				Results.Black.VP = 0;
				Results.White.VP = 0;
				return Results;
			}
			int nSMP;
			foreach (TSolvatoGameResult Result in aGameResults)
			{
				nSMP = SmallMatchPoints.GetSMP(Result.CheckersRemained, Result.Doubler, Result.IsPropose, Result.IsBackgammon);
				switch (Result.Winner)
				{
					case TSolvatoPlayerColor.Black:
						Results.Black.SMP += nSMP;
						break;
					case TSolvatoPlayerColor.White:
						Results.White.SMP += nSMP;
						break;
				}
			}
			// These per-side IMP are only stored; the victory points below come from the IMP of
			// the SMP difference, not from the difference of these two values.
			Results.Black.IMP = InternationalMatchPoints.GetIMP(Results.Black.SMP);
			Results.White.IMP = InternationalMatchPoints.GetIMP(Results.White.SMP);
			nSMP = Math.Abs(Results.Black.SMP - Results.White.SMP);
			int nIMP = InternationalMatchPoints.GetIMP(nSMP);
			// Example: Black 500 SMP, White 200, eight games: the difference of 300 gives IMP 7
			// (300 ≤ 310), and row 0 of the VP table gives 17, so Black gets 17 and White 13.
			int nVP30 = VictoryPoints.GetVP30(aMatchLength, nIMP);
			// On equal totals the else branch runs, but the difference is 0, which gives IMP 0 and
			// 15 points to each side.
			if (Results.Black.SMP > Results.White.SMP)
			{
				Results.Black.VP = nVP30;
				Results.White.VP = 30 - nVP30;
			}
			else
			{
				Results.White.VP = nVP30;
				Results.Black.VP = 30 - nVP30;
			}
			return Results;
		}

		private static TSolvatoMatchResults GetResultMethod2Points30(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{	
			TSolvatoMatchResults Results = new TSolvatoMatchResults();
			if (aGameResults == null || aGameResults.Length==0)
			{
				Results.Black.VP = 0;
				Results.White.VP = 0;
				return Results;
			}
			int nSMP;
			foreach (TSolvatoGameResult Result in aGameResults)
			{
				nSMP = SmallMatchPoints.GetSMP(Result.CheckersRemained, Result.Doubler, Result.IsPropose, Result.IsBackgammon);
				switch (Result.Winner)
				{
					case TSolvatoPlayerColor.Black:
						// Unlike method 1, each game is converted to IMP on its own and those IMP
						// are summed, so the IMP scale is applied before adding rather than after.
						Results.Black.IMP += InternationalMatchPoints.GetIMP(nSMP);
						break;
					case TSolvatoPlayerColor.White:
						Results.White.IMP += InternationalMatchPoints.GetIMP(nSMP);
						break;
				}
			}
			int nIMP = Math.Abs(Results.Black.IMP - Results.White.IMP);
			int nVP30 = VictoryPoints.GetVP30(aMatchLength, nIMP);
			if (Results.Black.IMP > Results.White.IMP)
			{
				Results.Black.VP = nVP30;
				Results.White.VP = 30-nVP30;
			}
			else
			{
				Results.White.VP = nVP30;
				Results.Black.VP = 30-nVP30;
			}
			return Results;
		}

		private static TSolvatoMatchResults GetResultMethod3Points30(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{
			TSolvatoMatchResults Results = new TSolvatoMatchResults();
			Results.White.IMP = 0;
			Results.Black.IMP = 0;
			if (aGameResults == null || aGameResults.Length==0)
			{
				Results.Black.VP = 0;
				Results.White.VP = 0;
				return Results;
			}
			int nSMP0, nSMP1, nSMP;
			int nMatchLength = aGameResults.Length;
			TSolvatoGameResult Result0, Result1;
			TSolvatoPlayerColor Winner;
			// Games are taken in consecutive pairs (0 and 1, 2 and 3, and so on), and each pair
			// yields one SMP figure and one winner before conversion to IMP.
			for (int i=0; i<(nMatchLength/2); i++)
			{
				Result0 = aGameResults[i*2];
				Result1 = aGameResults[i*2+1];
				nSMP0 = SmallMatchPoints.GetSMP(Result0.CheckersRemained, Result0.Doubler, Result0.IsPropose, Result0.IsBackgammon);
				nSMP1 = SmallMatchPoints.GetSMP(Result1.CheckersRemained, Result1.Doubler, Result1.IsPropose, Result1.IsBackgammon);
				// If one side won both games of a pair, their SMP add; otherwise the smaller is
				// subtracted from the larger and that game's winner takes the pair, e.g. 300 for
				// Black and 190 for White gives 110 to Black.
				if (Result0.Winner == Result1.Winner)
				{
					nSMP = nSMP0+nSMP1;
					Winner = Result0.Winner;
				}
				else
				{
					nSMP = Math.Abs(nSMP0-nSMP1);
					// With equal SMP the second game's winner is chosen, but the margin is 0, so
					// GetIMP adds 0.
					if (nSMP0>nSMP1)
						Winner = Result0.Winner;
					else
						Winner = Result1.Winner;
				}
				switch (Winner)
				{
					case TSolvatoPlayerColor.Black:
						Results.Black.IMP += InternationalMatchPoints.GetIMP(nSMP);
						break;
					case TSolvatoPlayerColor.White:
						Results.White.IMP += InternationalMatchPoints.GetIMP(nSMP);
						break;
				}
			}
			int nIMP = Math.Abs(Results.Black.IMP-Results.White.IMP);
			// The victory-point row is picked by aMatchLength, not by the number of entries in
			// aGameResults.
			int nVP30 = VictoryPoints.GetVP30(aMatchLength, nIMP);
			if (Results.Black.IMP > Results.White.IMP)
			{
				Results.Black.VP = nVP30;
				Results.White.VP = 30-nVP30;
			}
			else
			{
				Results.White.VP = nVP30;
				Results.Black.VP = 30-nVP30;
			}
			return Results;
		}
		//Methodtypes 20 points are not implemented because it's easy to transform 30 points in 20 Points
		private static TSolvatoMatchResults GetResultMethod1Points20(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{
			throw (new Exception("Method not implemented yet"));
		}

		private static TSolvatoMatchResults GetResultMethod2Points20(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{	
			throw (new Exception("Method not implemented yet"));
		}

		private static TSolvatoMatchResults GetResultMethod3Points20(int aMatchLength, TSolvatoGameResult [] aGameResults)
		{
			throw (new Exception("Method not implemented yet"));
		}
	}
}
