/*
 * Builds a plain-text match record in which each row holds a numbered white move in a left column
 * and the black move in a right column. A header names the match length, and NewGame starts each
 * game with a line showing both players' running scores. The white_side flag tracks which column
 * is filled next, and AddMove, AddDouble and FinishGame all advance it. Call NewGame before adding
 * moves; ToString returns the text built so far.
 */
using System;

namespace Ralvoro.FileFormats.JellyFish
{
	public class MatchWriter
	{
		private int WhitePoints;
		private int BlackPoints;
		private string FMatchString = "";
		private int FMoveNo = 1;
		private string White="";
		private string Black="";
		/// <summary>
		/// True while the next entry belongs in the white column of the current row.
		/// </summary>
		private bool white_side = true;

		public MatchWriter(int maxPoints, string wPlayer, string bPlayer)
		{
			White=wPlayer;
			Black=bPlayer;
			FMatchString += String.Format(" {0} point match\n", maxPoints);
		}

		public override string ToString()
		{
			return FMatchString ;
		}

		public void NewGame(int gameNo)
		{
			FMatchString += String.Format("\n Game {0}\n",gameNo);
			FMatchString += String.Format(" {0,-36}{1,-36}\n",
										  String.Format("{0} : {1}",White,WhitePoints),
										  String.Format("{0} : {1}",Black , BlackPoints));
			FMoveNo = 1;
			white_side = true;
		}

		public void AddMove(bool isWhite, string move)
		{
			// A white move opens a row: the number is padded to 3 characters, so move 1 gives "
			// 1)", followed by the move padded to 32.
			if(isWhite && white_side)
			{
				FMatchString += String.Format("{0,3})", FMoveNo);
				FMatchString += String.Format(" {0,-32}", move);
			}
			else if (!isWhite)
			{
				// A black move with no white move before it first writes an empty white column,
				// keeping the row layout.
				if(white_side)
				{
					AddMove(true, "");
				}
				FMatchString += String.Format(" {0,-35}\n",move);
				FMoveNo++;
			}
			else
			{
				throw new Exception("Error");
			}
			white_side = !white_side;
		}

		public void AddDouble(bool isWhite, int doubleTo, bool take)
		{
			AddMove(isWhite,String.Format(" Doubles => {0}",doubleTo));
			if (take)
				AddMove(!isWhite, " Takes");
			else
				AddMove(!isWhite," Drops");
		}

		public void FinishGame(bool isWhite, int points)
		{
			// If the winner's side is the next to write, the result goes straight in; otherwise
			// the other column is padded with an empty move first.
			if(isWhite == white_side)
			{
				FMatchString += String.Format("     Wins {0} points\n",points);
			}
			else
			{
				AddMove(!isWhite, "");
				FMatchString += String.Format("     Wins {0} points\n",points);
			}
			// Points are added after the result line, so the next NewGame header shows the updated
			// score.
			if(isWhite)
				WhitePoints += points;
			else
				BlackPoints += points;
		}
	}
}
