/*
 * Works out which sequence of single-checker movements turns one board position into another for a
 * given roll, and picks one if several qualify. FindMove clears the shared FFoundMoves list and
 * then calls FindPosibleMoves. That method recurses over every unused die from every point where
 * the mover has checkers to spare, applying each step to cloned positions. When no further step is
 * possible and the result is Like the target, the move is stored unless an Equal one is already
 * there. GetBestMove then replays each stored move and keeps the one with the best pip balance.
 * CanApplayMovement and StillCanDoMovement hold the legality rules that both the search and its
 * stop test use, with point 0 as the bar and 25 or more as off.
 */
using System;
using System.Collections;
using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	/// <summary>
	/// Backgammon implementation of ISolvatoRules: the start position, move recognition from two
	/// positions and the movement legality tests.
	/// </summary>
	public class TSolvatoBackgammonRules:ISolvatoRules
    {
        /// <summary>
        /// Search results, shared by every call on this instance; FindMove empties it before each
        /// search.
        /// </summary>
        private ArrayList FFoundMoves = new ArrayList();

        # region interface
        /// <summary>
        /// Depth-first search that writes its results into FFoundMoves. Its only exit returns
        /// false, once no later starting point is left, so the recursive call's result carries
        /// nothing.
        /// </summary>
        private bool FindPosibleMoves(TSolvatoMove aMove, ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo, TSolvatoPlayerColor aColor)
        {
            ISolvatoBoardPosition aPosition = TSolvatoBoardPositionFactory.Create(RulesType.BACKGAMMON);
            TSolvatoMove move=null;
            // Starting at -1 makes the first scan begin at point 0, the bar.
            int beginFrom = -1;
            while (true)
            {
                // Each pass moves on to the next point after the one just tried, so every
                // candidate source is tried once per level.
                beginFrom = FindFirstMovedChecker(aPositionFrom, aPositionTo, aColor, beginFrom);
                if (beginFrom == -1)
                {
                    return false;
                }
                // Four die slots: doubles fill all four, and other rolls leave slots 2 and 3 at
                // zero, which the test below skips.
                for (int dieNo = 0; dieNo <= 3; dieNo++)
                {
                    // Fresh copies for each die, so one branch's movement never leaks into the
                    // next.
                    move = aMove.Clone();
                    aPosition = aPositionFrom.Clone();

                    // A slot is usable only if it has a die and no movement bound to it yet.
                    if ((aMove.FDice[dieNo] != 0) && (aMove[dieNo].IsEmpty))
                    {
                        if (CanApplayMovement(aPositionFrom, beginFrom, beginFrom + aMove.FDice[dieNo], aColor))
                        {
                            // A destination below 25 stays on the board and can hit; 25 or more
                            // bears off and never hits.
                            if (beginFrom + aMove.FDice[dieNo] < 25)
                            {
                                // A hit is recorded when the destination holds the other color;
                                // CanApplayMovement has already rejected points holding more than
                                // one of them.
                                TSolvatoPlayerColor hitPlayerId = aPosition[beginFrom + aMove.FDice[dieNo], aColor].Color;
                                if ((hitPlayerId != aColor) && (hitPlayerId != TSolvatoPlayerColor.SolvatoPlayerNone))
                                {
                                    move.AddMovement(beginFrom, beginFrom + aMove.FDice[dieNo], true);
                                }
                                else
                                {
                                    move.AddMovement(beginFrom, beginFrom + aMove.FDice[dieNo], false);
                                }
                            }
                            else
                            {
                                move.AddMovement(beginFrom, beginFrom + aMove.FDice[dieNo], false);
                            }
                            aPosition.ApplayMovement(beginFrom, beginFrom + aMove.FDice[dieNo], aColor);

                            // Recursion goes on while any die can still be played, so a stored
                            // move always uses every playable die.
                            if (StillCanDoMovement(move, aPosition))
                            {
                                FindPosibleMoves(move, aPosition, aPositionTo, aColor);
                            }
                            else if (aPosition.Like(aPositionTo))
                            {
                                // A finished branch counts only if its final position matches the
                                // target. Duplicates arise when two checkers are moved in either
                                // order: each die keeps its slot and OrderMovements sorts them by
                                // source, so both orders give Equal moves and only the first is
                                // kept.
                                bool different = true;
                                for (int anteMoveNo = 0; anteMoveNo < FFoundMoves.Count; anteMoveNo++)
                                {
                                    different = different && !(FFoundMoves[anteMoveNo] as TSolvatoMove).Equal(move);
                                }
                                if (different)
                                {
                                    FFoundMoves.Add(move.Clone());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first point after beginFrom, up to 25, where aColor has checkers and either
        /// the target holds fewer there or the count reaches TSolvatoConst.IndicatorsHalfCount;
        /// returns -1 when none does.
        /// </summary>
        private int FindFirstMovedChecker(ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo, TSolvatoPlayerColor aColor, int beginFrom)
        {
            for (int b = beginFrom + 1; b <= 25; b++)
            {
                if ((aPositionFrom[b, aColor].Color == aColor) &&
                        ((aPositionFrom[b, aColor].Count > aPositionTo[b, aColor].Count) || (aPositionFrom[b, aColor].Count >= TSolvatoConst.IndicatorsHalfCount)))
                {
                    return b;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scores each found move as the opponent's pips minus the mover's after applying it. For
        /// example, 150 against 140 scores 10. The highest score wins and the earliest wins ties;
        /// the stored object itself is returned, not a copy.
        /// </summary>
        private TSolvatoMove GetBestMove(ISolvatoBoardPosition aPositionFrom,TSolvatoPlayerColor aColor)
        {
            TSolvatoPlayerColor oppositeColor= (aColor == TSolvatoPlayerColor.SolvatoPlayerWhite)?TSolvatoPlayerColor.SolvatoPlayerBlack:TSolvatoPlayerColor.SolvatoPlayerWhite;
            TSolvatoMove result = null;
            TSolvatoMove tmpResult = null;
            // -1000 lets the first candidate win unless its score is lower still.
            int     resultPips = -1000;
            int     tmpResultPips = 0;
            for (int i = 0; i<FFoundMoves.Count;i++)
            {
                ISolvatoBoardPosition tmpPosition = aPositionFrom.Clone();

                tmpResult = (TSolvatoMove)FFoundMoves[i];
                tmpResult.Applay(tmpPosition);

                tmpResultPips = tmpPosition.GetPips(oppositeColor)-tmpPosition.GetPips(aColor);
                if (resultPips < tmpResultPips)
                {
                    result      = tmpResult;
                    resultPips  = tmpResultPips;
                }
            }
            return result;
        }

        #region static method
        /// <summary>
        /// True if a checker of the same color as the one on aMoveFrom stands on a lower point down
        /// to 19. For example, moving from 22 with a 5 (to 27) is blocked by a checker on 21, 20 or
        /// 19.
        /// </summary>
        private bool HasLefterCheckerInHome(ISolvatoBoardPosition aPosition, int aMoveFrom, TSolvatoPlayerColor aPlayerId)
        {
            for (int c2 = aMoveFrom - 1; c2 >= 19; c2--)
            {
                if (aPosition[aMoveFrom,aPlayerId].Color == aPosition[c2,aPlayerId].Color)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rules are tested in order: a source with checkers, bar entry before anything else,
        /// bearing-off conditions, then a blocked destination.
        /// </summary>
        private bool CanApplayMovement(ISolvatoBoardPosition aBoardPosition, int aMoveFrom, int aMoveTo, TSolvatoPlayerColor aPlayerId)
        {
            if (aBoardPosition[aMoveFrom, aPlayerId].Count == 0)
            {
                return false;
            }
            // While checkers sit on point 0, only movements starting from point 0 are allowed.
            if ((aBoardPosition[0,aPlayerId].Count != 0)&&(aMoveFrom!=0))
            {
                return false;
            }
            // Bearing off needs every checker home; an exact landing on 25 is always allowed, and
            // an overshoot only from the rearmost occupied home point.
            if(aMoveTo >= 25)
            {
                if (CanOffChecker(aBoardPosition, aBoardPosition[aMoveFrom, aPlayerId].Color) == false)
                {
                    return false;
                }
                else if ((aMoveTo != 25)  && HasLefterCheckerInHome(aBoardPosition, aMoveFrom, aPlayerId))
                {
                    return false;
                }
            }
            else if ((aBoardPosition[aMoveFrom, aPlayerId].Color != aBoardPosition[aMoveTo, aPlayerId].Color)
                     && (aBoardPosition[aMoveTo, aPlayerId].Color != TSolvatoPlayerColor.SolvatoPlayerNone) && (aBoardPosition[aMoveTo,aPlayerId].Count > 1))
            {
                // A destination holding two or more checkers of another color is blocked; one such
                // checker can be hit.
                return false;
            }
			return true;
        }
		#endregion
		#endregion

		#region ISolvatoRule Members
        /// <summary>
        /// Black's checkers are set on points 24, 13, 8 and 6 as indexed for White, and White's on
        /// the same points as indexed for Black, so each side gets 2+5+3+5 = 15 checkers.
        /// </summary>
        public ISolvatoBoardPosition StartPosition()
        {
            ISolvatoBoardPosition result = TSolvatoBoardPositionFactory.Create(RulesType.BACKGAMMON);
            result[24, TSolvatoPlayerColor.SolvatoPlayerWhite].Set(2, TSolvatoPlayerColor.SolvatoPlayerBlack);
            result[13, TSolvatoPlayerColor.SolvatoPlayerWhite].Set(5, TSolvatoPlayerColor.SolvatoPlayerBlack);
            result[8 , TSolvatoPlayerColor.SolvatoPlayerWhite].Set(3, TSolvatoPlayerColor.SolvatoPlayerBlack);
            result[6 , TSolvatoPlayerColor.SolvatoPlayerWhite].Set(5, TSolvatoPlayerColor.SolvatoPlayerBlack);

            result[24, TSolvatoPlayerColor.SolvatoPlayerBlack].Set(2, TSolvatoPlayerColor.SolvatoPlayerWhite);
            result[13, TSolvatoPlayerColor.SolvatoPlayerBlack].Set(5, TSolvatoPlayerColor.SolvatoPlayerWhite);
            result[8 , TSolvatoPlayerColor.SolvatoPlayerBlack].Set(3, TSolvatoPlayerColor.SolvatoPlayerWhite);
            result[6 , TSolvatoPlayerColor.SolvatoPlayerBlack].Set(5, TSolvatoPlayerColor.SolvatoPlayerWhite);

            return result;
        }

        /// <summary>
        /// Returns an empty move when both positions are equal and no movement is possible, which
        /// is a pass. Returns null when no full sequence reaches the target; otherwise returns the
        /// best-scoring candidate.
        /// </summary>
        public TSolvatoMove FindMove(byte aDie1, byte aDie2, TSolvatoPlayerColor anActivePlayerId, ISolvatoBoardPosition aPositionFrom, ISolvatoBoardPosition aPositionTo)
        {
            FFoundMoves.Clear();
            TSolvatoMove tmpTSolvatoMove = new TSolvatoMove(aDie1,aDie2, anActivePlayerId);
            if (aPositionFrom.AbsEqual(aPositionTo) && !StillCanDoMovement(tmpTSolvatoMove, aPositionFrom))
            {
                return tmpTSolvatoMove;
            }
            FindPosibleMoves(tmpTSolvatoMove, aPositionFrom, aPositionTo, anActivePlayerId);
            if (FFoundMoves.Count > 0)
                return GetBestMove(aPositionFrom,anActivePlayerId);
            else
                return null;
        }

        /// <summary>
        /// With a checker on the bar, only entries from point 0 count. Otherwise it looks for any
        /// mover's point in 1..24 with any unused die that CanApplayMovement accepts.
        /// </summary>
        public bool StillCanDoMovement(TSolvatoMove move, ISolvatoBoardPosition aBoardPosition)
        {
            if (aBoardPosition.HasCheckerInBar(move.Color))
            {
                for (int c = 0; c<4;c++)
                {
                    if ((move.FDice[c]!=0)&&(move[c].IsEmpty)&&CanApplayMovement(aBoardPosition,0,move.FDice[c],move.Color))
                        return true;
                }
                return false;
            }
            else 
            {
                for (int p=1;p <= 24;p++)
                {
                    if (aBoardPosition[p, move.Color].Color == move.Color)
                    {
                        for (int c = 0; c<4;c++)
                        {
                            if ((move.FDice[c]!=0)&&(move[c].IsEmpty)&&CanApplayMovement(aBoardPosition,p,p+move.FDice[c], move.Color))
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Bearing off is allowed only when the color has no checker on points 0 to 18, the bar
        /// included.
        /// </summary>
        public bool CanOffChecker(ISolvatoBoardPosition aPosition, TSolvatoPlayerColor aPlayerId)
        {
            for (int p = 0; p <= 18; p++)
            {
                if (aPosition[p,aPlayerId].Color == aPlayerId)
                {
                    if (aPosition[p, aPlayerId].Count != 0) return false;
                }
            }
            return true;
        }
        public RulesType RulesType
        {
            get
            {
                return RulesType.BACKGAMMON;
            }
        }
        #endregion
    } // TSolvatoBackgammonRules
} // Ralvoro.Corel
