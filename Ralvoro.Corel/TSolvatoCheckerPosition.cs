/*
 * Stores each board point as a checker count plus an owner colour, and builds board position
 * objects by rules type. NextPositionString gives the whole position string to a rate die and the
 * text from index 4 onward to a board position. It then applies a move or a double and joins the
 * two state strings again. The base class holds points 0 to 25 and can mirror them.
 */
using System;
using Ralvoro.Interfaces;
using System.IO;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	public class TSolvatoCheckerPosition : ISolvatoSerializableObject
	{
		public TSolvatoPlayerColor Color;
		public int Count;
		public void Set(int aCount, TSolvatoPlayerColor aColor)
		{
			Color = aColor;
			Count = aCount;
		}

		public void Clone(TSolvatoCheckerPosition ACheckerPosition)
		{
			ACheckerPosition.Count = this.Count;
			ACheckerPosition.Color = this.Color;
		}
		public override string ToString()
		{
			return String.Format("{0}:{1}", Count, Color);
		}

		#region ISolvatoSerializableObject Members

		public void Serialize(BinaryWriter writer)
		{
			writer.Write((byte)Color);
			// Count is cast to a byte, so values above 255 wrap modulo 256.
			writer.Write((byte)Count);
		}

		public void Deserialize(BinaryReader reader)
		{

			Color = (TSolvatoPlayerColor)reader.ReadByte();
			Count = reader.ReadByte();
		}

		#endregion
	}
	internal class TSolvatoBoardPositionFactory
	{
		/// <summary>
		/// Returns null for rules types other than the two listed.
		/// </summary>
		public static ISolvatoBoardPosition Create(RulesType RulesType)
		{
			switch (RulesType)
			{
				case RulesType.SolvatoRlBackgammon: return new TSolvatoBackgammonBoardPosition();
				case RulesType.SolvatoRlLongBackgammon: return new TSolvatoLongBackgammonBoardPosition();
				default: return null;
			}
		}
		public static ISolvatoBoardPosition Create(RulesType RulesType, bool Reflect)
		{
			switch (RulesType)
			{
				case RulesType.SolvatoRlBackgammon: return new TSolvatoBackgammonBoardPosition(Reflect);
				// Reflect is used only for backgammon; the long variant ignores it.
				case RulesType.SolvatoRlLongBackgammon: return new TSolvatoLongBackgammonBoardPosition();
				default: return null;
			}
		}
		/// <summary>
		/// Create new position string applaing move to current position string
		/// </summary>
		/// <param name="aCurrentPositionStr"></param>
		/// <param name="aMove">Move to applay</param>
		/// <returns>New position string</returns>
		public static string NextPositionString(RulesType aRulesType, string aCurrentPositionStr, TSolvatoMoveBase aMove)
		{
			ISolvatoBoardPosition BoardPosition = null;
			switch (aRulesType)
			{
				case RulesType.SolvatoRlBackgammon: BoardPosition = new TSolvatoBackgammonBoardPosition(); break;
				case RulesType.SolvatoRlLongBackgammon: BoardPosition = new TSolvatoLongBackgammonBoardPosition(); break;
			}
			TSolvatoRateDie RateDie = new TSolvatoRateDie();
			// The rate die is given the whole string and the board is given the rest after the
			// first four characters, so those four characters belong to the rate die part.
			RateDie.StateString = aCurrentPositionStr;
			BoardPosition.StateString = aCurrentPositionStr.Substring(4);
			switch (aMove.ActionType)
			{
				case TSolvatoActionType.atMove:
					TSolvatoMoveMove Move = aMove as TSolvatoMoveMove;
					// All four movement slots are applied, so Movements must hold at least four
					// entries.
					for (int i = 0; i < 4; i++)
					{
						BoardPosition.ApplayMovement(Move.Movements[i].MoveFrom, Move.Movements[i].MoveTo, Move.PlayerId);
					}
					return RateDie.StateString + BoardPosition.StateString;
				case TSolvatoActionType.atDouble:
					TSolvatoDoubleMove DoubleMove = aMove as TSolvatoDoubleMove;
					RateDie.Double(DoubleMove.PlayerId);
					if (DoubleMove.Beaver)
						RateDie.Beaver();
					if (DoubleMove.Take)
						RateDie.Take();
					// Neither take nor beaver counts as a pass.
					if ((!DoubleMove.Take) && (!DoubleMove.Beaver))
						RateDie.Pass();
					return RateDie.StateString + BoardPosition.StateString;
				case TSolvatoActionType.atSkipMove:
				default: return aCurrentPositionStr;
			}
		}
	}
	internal class TSolvatoBoardPositionBase
	{
		protected bool FReflect;
		/// <summary>
		/// For i from 1 to 6, swaps point i with 13-i and point 12+i with 25-i, mirroring each half
		/// of the board: 1↔12, 6↔7, 13↔24, 18↔19. Points 0 and 25 are left untouched.
		/// </summary>
		protected void ReflectState()
		{
			for (int i = 1; i <= 6; i++)
			{
				int Count = FPositions[i].Count;
				FPositions[i].Count = FPositions[13 - i].Count;
				FPositions[13 - i].Count = Count;
				TSolvatoPlayerColor PlColor = FPositions[i].Color;
				FPositions[i].Color = FPositions[13 - i].Color;
				FPositions[13 - i].Color = PlColor;

				Count = FPositions[i + 12].Count;
				FPositions[i + 12].Count = FPositions[25 - i].Count;
				FPositions[25 - i].Count = Count;
				PlColor = FPositions[i + 12].Color;
				FPositions[i + 12].Color = FPositions[25 - i].Color;
				FPositions[25 - i].Color = PlColor;
			}
		}
		/// <summary>
		/// White counts from the opposite end, so position 3 maps to 22; other colours keep the
		/// index.
		/// </summary>
		protected virtual int GetIndexByPlayerColor(int aPos, TSolvatoPlayerColor aPlayerId)
		{
			if (aPlayerId == TSolvatoPlayerColor.White)
				return 25 - aPos;
			else
				return aPos;
		}

		protected TSolvatoCheckerPosition[] FPositions = new TSolvatoCheckerPosition[26];
		public TSolvatoBoardPositionBase()
		{

			// Fills all 26 slots, so no point is ever null.
			for (int Index = 0; Index <= 25; Index++)
				FPositions[Index] = new TSolvatoCheckerPosition();
		}
	}
}
