/*
 * Models a 26-slot backgammon board where each slot holds a checker count and an owning color,
 * reached through an indexer that maps a point and a player to a storage slot via
 * GetIndexByPlayerColor. ApplayMovement changes the board one checker step at a time. Equal,
 * AbsEqual and Like compare two boards slot by slot through the dsHome view. The board loads from
 * a TSolvatoStateList entry, a binary stream or a state string, and saves to the latter two. The
 * Reflect flag survives cloning and serialization, and it makes ReadState call ReflectState after
 * loading.
 */
namespace Ralvoro.Corel
{
    using Ralvoro.Interfaces;
    using Ralvoro.Types;
    using Ralvoro.Utils;
    using System;
    using System.IO;

    internal class TSolvatoBackgammonBoardPosition : TSolvatoBoardPositionBase, ISolvatoBoardPosition, ISolvatoSerializableObject
    {
        /// <summary>
        /// Gives every one of the 26 slots its own TSolvatoCheckerPosition, because all other
        /// members mutate slot objects in place; aReflect only matters to ReadState and
        /// serialization.
        /// </summary>
        public TSolvatoBackgammonBoardPosition(bool aReflect)
        {
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i] = new TSolvatoCheckerPosition();
            }
            this.Reflect = aReflect;
        }

        public TSolvatoBackgammonBoardPosition()
        {
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i] = new TSolvatoCheckerPosition();
            }
            this.Reflect = false;
        }

        /// <summary>
        /// Index 25 is off the board. A move to 25 or beyond only removes the checker from
        /// its source and changes nothing else. Always returns true; no legality check is made
        /// here.
        /// </summary>
        public bool ApplayMovement(int aMoveFrom, int aMoveTo, TSolvatoPlayerColor aPlayerId)
        {
            // The source count drops first, but its color is kept until the end, so the target can
            // still copy it below.
            this[aMoveFrom, aPlayerId].Count--;
            if (aMoveTo < 25)
            {
                if ((this[aMoveTo, aPlayerId].Color == TSolvatoPlayerColor.dsNone) || (this[aMoveTo, aPlayerId].Color == this[aMoveFrom, aPlayerId].Color))
                {
                    this[aMoveTo, aPlayerId].Count++;
                }
                else
                {
                    // The target holds the other color: its count resets to 1, and the replaced
                    // checker is counted at slot 25 of the mover's view, colored as the mover's
                    // opponent; other aPlayerId values leave that color unchanged.
                    this[aMoveTo, aPlayerId].Count = 1;
                    this[25, aPlayerId].Count++;
                    switch (aPlayerId)
                    {
                        case TSolvatoPlayerColor.dsHome:
                            this[25, aPlayerId].Color = TSolvatoPlayerColor.dsOpponent;
                            break;

                        case TSolvatoPlayerColor.dsOpponent:
                            this[25, aPlayerId].Color = TSolvatoPlayerColor.dsHome;
                            break;
                    }
                }
                // Runs in both branches and must precede the clearing below; otherwise moving the
                // last checker off a point would paint the target dsNone.
                this[aMoveTo, aPlayerId].Color = this[aMoveFrom, aPlayerId].Color;
            }
            // A point emptied by this move loses its owner: moving the only checker from slot 7
            // leaves it at count 0 and dsNone.
            if (this[aMoveFrom, aPlayerId].Count == 0)
            {
                this[aMoveFrom, aPlayerId].Color = TSolvatoPlayerColor.dsNone;
            }
            return true;
        }

        public void ClearBoard()
        {
            // Resets every raw slot, bypassing the player mapping.
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Color = TSolvatoPlayerColor.dsNone;
                this.FPositions[i].Count = 0;
            }
            // Slot 0 of each player's view is tagged with that player's color at count 0;
            // HasCheckerInBar reads only the count, so it still reports false.
            this[0, TSolvatoPlayerColor.dsOpponent].Color = TSolvatoPlayerColor.dsOpponent;
            this[0, TSolvatoPlayerColor.dsHome].Color = TSolvatoPlayerColor.dsHome;
        }

        public ISolvatoBoardPosition Clone()
        {
            ISolvatoBoardPosition aCopy = new TSolvatoBackgammonBoardPosition(this.Reflect);
            this.Clone(aCopy);
            return aCopy;
        }

        /// <summary>
        /// Copies count and color through the dsHome view of both boards; the copy's Reflect flag
        /// is left untouched, unlike the parameterless Clone.
        /// </summary>
        public void Clone(ISolvatoBoardPosition ACopy)
        {
            for (int i = 0; i < 26; i++)
            {
                TSolvatoCheckerPosition position = this[i, TSolvatoPlayerColor.dsHome];
                TSolvatoCheckerPosition copyPosition = ACopy[i, TSolvatoPlayerColor.dsHome];
                copyPosition.Set(position.Count, position.Color);
            }
        }

        /// <summary>
        /// Reads the layout Serialize writes; the slot objects must already exist, which both
        /// constructors ensure.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            this.Reflect = reader.ReadBoolean();
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Deserialize(reader);
            }
        }

        /// <summary>
        /// The first slot differing in count or color returns false.
        /// </summary>
        public bool Equal(ISolvatoBoardPosition anOtherBoard)
        {
            for (int i = 0; i <= 25; i++)
            {
                int count = this[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor color = this[i, TSolvatoPlayerColor.dsHome].Color;
                int otherCount = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor otherColor = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Color;
                if ((count != otherCount) || (color != otherColor))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any owned slot counts as dsBoth, so only occupancy and count matter: 3 home checkers
        /// match 3 opponent checkers on the same slot.
        /// </summary>
        public bool AbsEqual(ISolvatoBoardPosition anOtherBoard)
        {
            for (int i = 0; i <= 25; i++)
            {
                int count = this[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor color = this[i, TSolvatoPlayerColor.dsHome].Color;
                if (color != TSolvatoPlayerColor.dsNone)
                {
                    color = TSolvatoPlayerColor.dsBoth;
                }
                int otherCount = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor otherColor = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Color;
                if (otherColor != TSolvatoPlayerColor.dsNone)
                {
                    otherColor = TSolvatoPlayerColor.dsBoth;
                }
                if ((count != otherCount) || (color != otherColor))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds (25 - slot) times count for slots 0 to 24 that the player owns in its own view; 2
        /// checkers on slot 19 add 12, and 1 on slot 0 adds 25.
        /// </summary>
        public int GetPips(TSolvatoPlayerColor aPlayerId)
        {
            int pips = 0;
            for (int i = 0; i < 25; i++)
            {
                if (this[i, aPlayerId].Color == aPlayerId)
                {
                    pips += (25 - i) * this[i, aPlayerId].Count;
                }
            }
            return pips;
        }

        public bool HasCheckerInBar(TSolvatoPlayerColor aPlayerId)
        {
            return (this[0, aPlayerId].Count != 0);
        }

        /// <summary>
        /// Colors are ignored. A count may differ only when this board holds more and the other
        /// board's count equals TSolvatoConst.IndicatorsHalfCount or one less, so a.Like(b) and
        /// b.Like(a) can disagree.
        /// </summary>
        public bool Like(ISolvatoBoardPosition anOtherBoard)
        {
            for (int i = 0; i <= 25; i++)
            {
                int count = this[i, TSolvatoPlayerColor.dsHome].Count;
                int otherCount = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Count;
                if ((count != otherCount) && ((count < otherCount) || ((otherCount != TSolvatoConst.IndicatorsHalfCount) && (otherCount != TSolvatoConst.IndicatorsHalfCount - 1))))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 12 owned checkers on slots 0 to 24 give 3; slot 25 is not counted.
        /// </summary>
        public int OffCheckersCount(TSolvatoPlayerColor aPlayerId)
        {
            int onBoard = 0;
            for (int i = 0; i < 25; i++)
            {
                if (this[i, aPlayerId].Color == aPlayerId)
                {
                    onBoard += this[i, aPlayerId].Count;
                }
            }
            return (15 - onBoard);
        }

        public void ReadState(TSolvatoStateList fStates, int anIndex)
        {
            TSolvatoStateArray state = fStates.GetState(anIndex);
            // A negative or out-of-range index yields null from GetState and leaves the board
            // unchanged.
            if (state != null)
            {
                for (int i = 0; i < 26; i++)
                {
                    this.FPositions[i].Count = state.State[i];
                    // States hold counts only, so a non-zero slot gets dsBoth instead of a real
                    // owner.
                    if (state.State[i] != 0)
                    {
                        this.FPositions[i].Color = TSolvatoPlayerColor.dsBoth;
                    }
                    else
                    {
                        this.FPositions[i].Color = TSolvatoPlayerColor.dsNone;
                    }
                }
                if (this.Reflect)
                {
                    this.ReflectState();
                }
            }
        }

        /// <summary>
        /// Writes Reflect, then the 26 raw slots; Deserialize must read them in the same order.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(this.Reflect);
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Serialize(writer);
            }
        }

        /// <summary>
        /// Emits one byte per raw slot through StrPrint; home counts go in the high four bits and
        /// any other color in the low four, so 3 home checkers give 48 and 3 opponent checkers give
        /// 3.
        /// </summary>
        public string StateString
        {
            get
            {
                string str = "";
                for (int i = 0; i <= 25; i++)
                {
                    byte slot = (byte) this.FPositions[i].Count;
                    if (this.FPositions[i].Color == TSolvatoPlayerColor.dsHome)
                    {
                        slot = (byte) (slot << 4);
                    }
                    str += TSolvatoStringUtils.StrPrint(slot);
                }
                return str;
            }
            set
            {
                string StrValue = value;
                // Stops when the string runs out or 26 slots are read; slots not reached keep
                // their old contents.
                for (int i = 0; (StrValue != "") && (i < 26); i++)
                {
                    byte slot = TSolvatoStringUtils.StrScanfByte(ref StrValue);
                    // High bits mark a home slot, so 48 reads back as 3 home checkers; a non-zero
                    // low byte becomes dsOpponent, including slots written as dsBoth.
                    if ((slot & 240) != 0)
                    {
                        this.FPositions[i].Color = TSolvatoPlayerColor.dsHome;
                        this.FPositions[i].Count = slot >> 4;
                    }
                    else
                    {
                        this.FPositions[i].Count = slot;
                        if (slot != 0)
                        {
                            this.FPositions[i].Color = TSolvatoPlayerColor.dsOpponent;
                        }
                        else
                        {
                            this.FPositions[i].Color = TSolvatoPlayerColor.dsNone;
                        }
                    }
                }
            }
        }

        public bool Reflect
        {
            get
            {
                return this.FReflect;
            }
            set
            {
                this.FReflect = value;
            }
        }

        /// <summary>
        /// Returns the stored slot object itself, so edits made through it change this board.
        /// </summary>
        public TSolvatoCheckerPosition this[int aPos, TSolvatoPlayerColor aPlayerId]
        {
            get
            {
                return this.FPositions[this.GetIndexByPlayerColor(aPos, aPlayerId)];
            }
        }

        TSolvatoCheckerPosition ISolvatoBoardPosition.this[int aPos, TSolvatoPlayerColor aPlayerId]
        {
            get
            {
                return this.FPositions[this.GetIndexByPlayerColor(aPos, aPlayerId)];
            }
        }
    }
}
