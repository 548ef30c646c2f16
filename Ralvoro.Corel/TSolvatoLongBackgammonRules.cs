/*
 * Works out which dice steps turned one board into another. FindMove clears the instance's
 * FFoundMoves list and seeds a TSolvatoMove with the two dice. FindPosibleMoves then recursively
 * tries single checker steps, recording each finished sequence whose board is Like the target,
 * while CanApplayMovement and StillCanDoMovement decide which steps are allowed and when a
 * sequence ends. GetBestMove picks the recorded sequence leaving the mover the largest pip lead.
 * Each FindMove call discards the previous results.
 */
namespace Ralvoro.Corel
{
    using Ralvoro.Types;
    using Ralvoro.Utils;
    using System;
    using System.Collections;

    internal class TSolvatoLongBackgammonRules : ISolvatoRules
    {
        private ArrayList FFoundMoves = new ArrayList();

        /// <summary>
        /// Tries every source slot reported by FindFirstMovedChecker with every unused non-zero die
        /// slot, cloning move and board per try so branches stay apart. A sequence recurses while
        /// any step remains; otherwise it is kept only if the board matches the target. The result
        /// is always false and is ignored.
        /// </summary>
        private bool FindPosibleMoves(TSolvatoMove aMove, ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo, TSolvatoPlayerColor aColor)
        {
            ISolvatoBoardPosition aPosition = TSolvatoBoardPositionFactory.Create(RulesType.ltLongBackgammon);
            TSolvatoMove move = null;
            int aMoveFrom = -1;
            while (true)
            {
                aMoveFrom = this.FindFirstMovedChecker(aPositionFrom, aPositionTo, aColor, aMoveFrom);
                if (aMoveFrom == -1)
                {
                    return false;
                }
                for (int i = 0; i <= 3; i++)
                {
                    move = aMove.Clone();
                    aPosition = aPositionFrom.Clone();
                    if (((aMove.FDice[i] != 0) && aMove[i].IsEmpty) && this.CanApplayMovement(aPositionFrom, aMoveFrom, aMoveFrom + aMove.FDice[i], aColor, aMove))
                    {
                        move.AddMovement(aMoveFrom, aMoveFrom + aMove.FDice[i], false);
                        aPosition.ApplayMovement(aMoveFrom, aMoveFrom + aMove.FDice[i], aColor);
                        if (this.StillCanDoMovement(move, aPosition))
                        {
                            this.FindPosibleMoves(move, aPosition, aPositionTo, aColor);
                        }
                        else if (aPosition.Like(aPositionTo))
                        {
                            bool isNew = true;
                            for (int j = 0; j < this.FFoundMoves.Count; j++)
                            {
                                // Compared against every stored sequence; a clone is stored so
                                // later branches can't change it.
                                isNew = isNew && !(this.FFoundMoves[j] as TSolvatoMove).Equal(move);
                            }
                            if (isNew)
                            {
                                this.FFoundMoves.Add(move.Clone());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the next slot after beginFrom that aColor holds with more checkers than the target
        /// board, or with at least TSolvatoConst.IndicatorsHalfCount; -1 ends the search, and
        /// starting at -1 scans from slot 0.
        /// </summary>
        private int FindFirstMovedChecker(ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo, TSolvatoPlayerColor aColor, int beginFrom)
        {
            for (int i = beginFrom + 1; i <= 25; i++)
            {
                if ((aPositionFrom[i, aColor].Color == aColor) && ((aPositionFrom[i, aColor].Count > aPositionTo[i, aColor].Count) || (aPositionFrom[i, aColor].Count >= TSolvatoConst.IndicatorsHalfCount)))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scores each stored sequence as opponent pips minus own pips after applying it to a
        /// clone, so 120 against 100 scores 20. Only a strictly higher score replaces the best, so
        /// the earliest of equal sequences wins.
        /// </summary>
        private TSolvatoMove GetBestMove(ISolvatoBoardPosition aPositionFrom, TSolvatoPlayerColor aColor)
        {
            TSolvatoPlayerColor opponent = aColor;
            if (opponent == TSolvatoPlayerColor.dsOpponent)
            {
                opponent = TSolvatoPlayerColor.dsHome;
            }
            else
            {
                opponent = TSolvatoPlayerColor.dsOpponent;
            }
            TSolvatoMove bestMove = null;
            TSolvatoMove candidate = null;
            int bestLead = -1000;
            for (int i = 0; i < this.FFoundMoves.Count; i++)
            {
                ISolvatoBoardPosition position = aPositionFrom.Clone();
                candidate = this.FFoundMoves[i] as TSolvatoMove;
                candidate.Applay(position);
                int lead = position.GetPips(opponent) - position.GetPips(aColor);
                if (bestLead < lead)
                {
                    bestMove = candidate;
                    bestLead = lead;
                }
            }
            return bestMove;
        }

        public ISolvatoBoardPosition StartPosition()
        {
            TSolvatoLongBackgammonBoardPosition position = new TSolvatoLongBackgammonBoardPosition();
            // Each player starts with all 15 checkers on point 1 of its own view.
            position[1, TSolvatoPlayerColor.dsHome].Set(15, TSolvatoPlayerColor.dsHome);
            position[1, TSolvatoPlayerColor.dsOpponent].Set(15, TSolvatoPlayerColor.dsOpponent);
            return position;
        }

        public TSolvatoMove FindMove(byte aDie1, byte aDie2, TSolvatoPlayerColor anActivePlayerId, ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo)
        {
            this.FFoundMoves.Clear();
            TSolvatoMove aMove = new TSolvatoMove(aDie1, aDie2, anActivePlayerId);
            this.FindPosibleMoves(aMove, aPositionFrom, aPositionTo, anActivePlayerId);
            if (this.FFoundMoves.Count > 0)
            {
                return this.GetBestMove(aPositionFrom, anActivePlayerId);
            }
            return null;
        }

        private bool CanApplayMovement(ISolvatoBoardPosition aBoardPosition, int aMoveFrom, int aMoveTo, TSolvatoPlayerColor aPlayerId, TSolvatoMove aMove)
        {
            // Each movement already recorded from point 1 rejects a new one unless the dice are a
            // double 3, 4 or 6 and point 1 holds exactly 14. With 6-6 two checkers may leave; a
            // third sees a count of 13 and is refused. With 5-5 or a non-double, only one checker
            // may leave.
            if (aMoveFrom == 1)
            {
                for (int index = 0; index < 4; index++)
                {
                    if (aMove[index].IsEmpty || (aMove[index].MoveFrom != 1))
                    {
                        continue;
                    }
                    if (aMove.GetDie(1) != aMove.GetDie(2))
                    {
                        return false;
                    }
                    switch (aMove.GetDie(1))
                    {
                        case 3:
                        case 4:
                        case 6:
                            if (aBoardPosition[1, aPlayerId].Count != 14)
                            {
                                return false;
                            }
                            break;

                        default:
                            return false;
                    }
                }
            }
            if (aBoardPosition[aMoveFrom, aPlayerId].Count == 0)
            {
                return false;
            }
            // Bearing off needs CanOffChecker. An overshoot past exactly 25 is refused while an
            // own checker sits from slot 19 up to just below the source; for example, 22 with a 6
            // is refused when slot 20 is held.
            if (aMoveTo >= 25)
            {
                if (!this.CanOffChecker(aBoardPosition, aBoardPosition[aMoveFrom, aPlayerId].Color))
                {
                    return false;
                }
                if ((aMoveTo != 25) && this.HasLefterCheckerInHome(aBoardPosition, aMoveFrom, aPlayerId))
                {
                    return false;
                }
                return true;
            }
            // An empty or same-colored target is allowed, but a point of the other color never is.
            return ((aBoardPosition[aMoveFrom, aPlayerId].Color == aBoardPosition[aMoveTo, aPlayerId].Color) || (aBoardPosition[aMoveTo, aPlayerId].Color == TSolvatoPlayerColor.dsNone));
        }

        private bool HasLefterCheckerInHome(ISolvatoBoardPosition aPosition, int aMoveFrom, TSolvatoPlayerColor aPlayerId)
        {
            for (int i = aMoveFrom - 1; i >= 19; i--)
            {
                if (aPosition[aMoveFrom, aPlayerId].Color == aPosition[i, aPlayerId].Color)
                {
                    return true;
                }
            }
            return false;
        }

        public RulesType RulesType
        {
            get
            {
                return RulesType.ltLongBackgammon;
            }
        }

        public bool StillCanDoMovement(TSolvatoMove move, ISolvatoBoardPosition aBoardPosition)
        {
            // Slot 0 is never tried as a source here.
            for (int i = 1; i <= 24; i++)
            {
                if (aBoardPosition[i, move.Color].Color == move.Color)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (((move.FDice[j] != 0) && move[j].IsEmpty) && this.CanApplayMovement(aBoardPosition, i, i + move.FDice[j], move.Color, move))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool CanOffChecker(ISolvatoBoardPosition aPosition, TSolvatoPlayerColor aPlayerId)
        {
            // No slot from 0 to 18 may carry the player's color.
            for (int i = 0; i <= 18; i++)
            {
                if (aPosition[i, aPlayerId].Color == aPlayerId)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
