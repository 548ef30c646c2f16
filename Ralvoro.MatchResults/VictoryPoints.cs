/*
 * Turns an IMP margin into the winner's share of 30 victory points. The match length picks one row
 * of thresholds, and the result is 15 plus the index of the first threshold not below the margin,
 * capped at 30.
 */
using System;

namespace Ralvoro.MatchResults
{
	/// <summary>
	/// Summary description for VictoryPoints.
	/// </summary>
	public class VictoryPoints
	{
		public VictoryPoints()
		{
		}

		/// <summary>
		/// Each of the 12 rows holds 15 ascending thresholds, and rows used for longer matches are
		/// equal or larger, so the same margin earns the same or fewer points in a longer match.
		/// </summary>
		private static int[,] VP30= new int[12,15]
		{{ 1,  5,  8, 11, 14, 17, 20, 23,    26,   29,   33,   37,   41,   45,   50},
		 { 1,  6,  9, 12, 15, 18, 21,   25,   29,   33,   37,   41,   45,   50,   55},
		 { 1,  6,  9, 12, 16, 20, 24,   28,   32,   36,   40,   45,   50,   55,   61},
		 { 2,  7, 10, 14, 18, 22, 26,   30,   34,   38,   43,   48,   54,   60,   66},
		 { 2,  7, 11, 15, 19, 23, 27,   31,   36,   41,   46,   52,   58,   64,   71},
		 { 2,  8, 12, 16, 21, 26, 31,   36,   41,   47,   53,   59,   65,   72,   79},
		 { 3,  9, 14, 19, 24, 29, 34, 39,  45,   51,   57,   64,   71,   79,   87},
		 { 3, 10, 15, 20, 25, 31, 37,   43,   49,   55,   61,   68,   76,   85,   94},
		 { 3, 10, 16, 22, 28, 34, 40,   46,   52,   58,   65,   73,   82,   91,  100},
		 { 3, 11, 17, 23, 29, 36, 43,   50,   57,   64,   71,   79,   88,   97,  106},
		 { 3, 11, 18, 25, 32, 39, 46,   53,   60,   68,   76,   84,   93,  102,  112},
		 { 4, 12, 20, 28, 36, 44, 52,   60,   68,   76,   84,   93,  102,  112,  123}};
		
		//NumberOfGames int <= 8 -> m_VP30[0], <= 10 -> m_VP30[1], <= 12 -> m_VP30[2]
		//                  <= 14 -> m_VP30[3], <= 16 -> m_VP30[4], <= 20 -> m_VP30[5]
		//                  <= 24 -> m_VP30[6], <= 28 -> m_VP30[7], <= 32 -> m_VP30[8]
		//                  <= 36 -> m_VP30[9], <= 40 -> m_VP30[10],<= 48 -> m_VP30[11],

		public static int GetVP30(int NumberOfGames, int InternationalMatchPoints)
		{
			// Lengths of 8 or fewer, including zero or negative values, use row 0; more than 48
			// throws.
			int m_nGames = 0;
			if (NumberOfGames <= 8)
				m_nGames = 0;
			else if (NumberOfGames <= 10)
				m_nGames = 1;
			else if (NumberOfGames <= 12)
				m_nGames = 2;
			else if (NumberOfGames <= 14)
				m_nGames = 3;
			else if (NumberOfGames <= 16)
				m_nGames = 4;
			else if (NumberOfGames <= 20)
				m_nGames = 5;
			else if (NumberOfGames <= 24)
				m_nGames = 6;
			else if (NumberOfGames <= 28)
				m_nGames = 7;
			else if (NumberOfGames <= 32)
				m_nGames = 8;
			else if (NumberOfGames <= 36)
				m_nGames = 9;
			else if (NumberOfGames <= 40)
				m_nGames = 10;
			else if (NumberOfGames <= 48)
				m_nGames = 11;
			else 
				throw new Exception("Too much games");
			// Example: 12 games and a margin of 10 use row 2, where 10 first fits under 12 at
			// index 3, giving 18; a margin of 0 always gives 15.
			for (int i=0; i<15; i++)
			{
				if (InternationalMatchPoints <= VP30[m_nGames, i])
					return i+15;
			}
			return 30;
		}
	}
}
