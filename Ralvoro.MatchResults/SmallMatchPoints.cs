/*
 * Looks up the small match points for one won game from a table indexed by the cube value and by
 * either the remaining-checker count or a backgammon flag.
 */
using System;
using Ralvoro.Types;

namespace Ralvoro.MatchResults
{
	/// <summary>
	/// Summary description for SmallMatchPoints.
	/// </summary>
	public class SmallMatchPoints
	{
		private static int[,] SMP = new int [17,7]
		{{ 150,  300,  600, 1200, 2400, 4800,  9600},
		 { 110,  170,  190,  230,  310,  470,   790},
		 { 120,  190,  230,  310,  470,  790,  1430},
		 { 130,  210,  270,  390,  630, 1110,  2070},
		 { 140,  230,  310,  470,  790, 1430,  2810},
		 { 150,  250,  350,  550,  950, 1750,  3450},
		 { 160,  270,  390,  630, 1110, 2070,  4090},
		 { 170,  290,  430,  710, 1270, 2390,  4730},
		 { 180,  310,  470,  790, 1430, 2810,  5370},
		 { 190,  330,  510,  870, 1590, 3130,  6010},
		 { 200,  350,  550,  950, 1750, 3450,  6650},
		 { 210,  370,  590, 1030, 1910, 3770,  7290},
		 { 220,  390,  630, 1110, 2070, 4090,  7930},
		 { 230,  410,  670, 1190, 2230, 4410,  8570},
		 { 240,  430,  710, 1270, 2390, 4730,  9210},
		 { 300,  600, 1200, 2400, 4800, 9600, 19200},
		 { 450,  900, 1800, 3600, 7200,14400, 28800}}; // Backgammon

		// Column is the doubler 1 2 4 8 16 32 64

		// Row - is number of checkers remained

		public static int GetSMP (int NumberOfCheckers, int Doubler, bool IsDouble, bool IsTriple)
		{
			// A proposed win with all 15 checkers remaining is scored from row 0 rather than row
			// 15, e.g. 300 instead of 600 at doubler 2.
			if (IsDouble && NumberOfCheckers == 15)
				NumberOfCheckers = 0;
			int	m_ColDoubler=0;
			switch (Doubler)
			{
				case 1: m_ColDoubler = 0; break;
				case 2: m_ColDoubler = 1; break;
				case 4: m_ColDoubler = 2; break;
				case 8: m_ColDoubler = 3; break;
				case 16: m_ColDoubler = 4; break;
				case 32: m_ColDoubler = 5; break;
				case 64: m_ColDoubler = 6; break;
				default: throw new Exception("Invalid Doubler value");
			}

			// The range check runs after that remap and before the backgammon test, so an
			// out-of-range count throws even when IsTriple is set.
			if (NumberOfCheckers < 0 || NumberOfCheckers > 15)
				throw new Exception("Invlaid Number of checkers");
			if (IsTriple)
				return SMP[16, m_ColDoubler];
			else
				return SMP[NumberOfCheckers, m_ColDoubler];
		}

		/// <summary>
		/// Derives the two flags from WinType, matching the IsPropose and IsBackgammon properties
		/// that the match scoring passes to the other overload.
		/// </summary>
		public static int GetSMP (TSolvatoGameResult result)
		{
			return GetSMP (result.CheckersRemained, result.Doubler, result.WinType == TSolvatoGameWinType.Propose, result.WinType == TSolvatoGameWinType.Backgammon);
		}
		public SmallMatchPoints()
		{
		}
	}
}
