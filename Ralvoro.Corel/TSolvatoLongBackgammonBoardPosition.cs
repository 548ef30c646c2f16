/*
 * Holds a long-variant board whose 26 slots live in FPositions. Per-player reads and writes go
 * through the indexer and the overridden index mapping. Whole-board operations read through the
 * dsHome view, which is the identity mapping, so they compare and copy raw slot order. These
 * operations are Clone, Equal and Like. Serialize, Deserialize, StateString and ReadState skip the
 * mapping and touch FPositions directly, so their layout is the raw slot order.
 */
namespace Ralvoro.Corel
{
    using Ralvoro.Interfaces;
    using Ralvoro.Types;
    using Ralvoro.Utils;
    using System;
    using System.IO;

    /// <summary>
    /// Long variant. Here the opponent's view is always shifted by 12 and the Reflect flag is
    /// ignored by the indexer, so both sides start at position 1 on opposite halves.
    /// </summary>
    internal class TSolvatoLongBackgammonBoardPosition : TSolvatoBoardPositionBase, ISolvatoBoardPosition, ISolvatoSerializableObject
    {

        /// <summary>
        /// For the opponent, 0 maps to 25, positions 1..12 map to 13..24, and 13..24 map to 1..12,
        /// whatever the value of FReflect.
        /// </summary>
        protected override int GetIndexByPlayerColor(int aPos, TSolvatoPlayerColor aPlayerId)
        {
            // The home view is the identity. For example, opponent position 5 resolves to slot 17
            // and opponent position 20 resolves to slot 8. Opponent position 0 and home position
            // 25 therefore share slot 25.
            if (aPlayerId == TSolvatoPlayerColor.dsOpponent)
            {
                if (aPos == 0)
                {
                    return 25;
                }
                if (aPos < 13)
                {
                    return (aPos + 12);
                }
                return (aPos - 12);
            }
            return aPos;
        }

        /// <summary>
        /// The value is stored and serialized, but the index mapping never reads it; only ReadState
        /// consults it.
        /// </summary>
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

        public TSolvatoCheckerPosition this[int aPos, TSolvatoPlayerColor aPlayerId]
        {
            get
            {
                // Goes through the overridden GetIndexByPlayerColor, so an opponent position is
                // translated before the array access.
                return this.FPositions[this.GetIndexByPlayerColor(aPos, aPlayerId)];
            }
        }

        /// <summary>
        /// There is no hitting in this variant. If a foreign checker is on the destination, its
        /// count is overwritten with 1 and nothing is sent to the bar.
        /// </summary>
        public bool ApplayMovement(int aMoveFrom, int aMoveTo, TSolvatoPlayerColor aPlayerId)
        {
            // The destination copies the source colour before the source is checked for emptiness,
            // so this early decrement cannot leave the destination colourless.
            this[aMoveFrom, aPlayerId].Count--;
            // A target of 25 or more means bearing off, and only the source slot changes.
            if (aMoveTo < 25)
            {
                if ((this[aMoveTo, aPlayerId].Color == TSolvatoPlayerColor.dsNone) || (this[aMoveTo, aPlayerId].Color == this[aMoveFrom, aPlayerId].Color))
                {
                    this[aMoveTo, aPlayerId].Count++;
                }
                else
                {
                    this[aMoveTo, aPlayerId].Count = 1;
                }
                this[aMoveTo, aPlayerId].Color = this[aMoveFrom, aPlayerId].Color;
            }
            if (this[aMoveFrom, aPlayerId].Count == 0)
            {
                this[aMoveFrom, aPlayerId].Color = TSolvatoPlayerColor.dsNone;
            }
            return true;
        }

        public void ClearBoard()
        {
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Color = TSolvatoPlayerColor.dsNone;
                this.FPositions[i].Count = 0;
            }
            // Opponent position 0 maps to slot 25, so after clearing, slot 0 is home-coloured and
            // slot 25 is opponent-coloured, both with count 0.
            this[0, TSolvatoPlayerColor.dsOpponent].Color = TSolvatoPlayerColor.dsOpponent;
            this[0, TSolvatoPlayerColor.dsHome].Color = TSolvatoPlayerColor.dsHome;
        }

        /// <summary>
        /// The copy is built with the default constructor, so Reflect is not carried over.
        /// </summary>
        public ISolvatoBoardPosition Clone()
        {
            ISolvatoBoardPosition aCopy = new TSolvatoLongBackgammonBoardPosition();
            this.Clone(aCopy);
            return aCopy;
        }

        public void Clone(ISolvatoBoardPosition aCopy)
        {
            for (int i = 0; i < 26; i++)
            {
                // The target's own dsHome indexer is used, so any ISolvatoBoardPosition can
                // receive the copy. Values are set into its existing slot objects.
                aCopy[i, TSolvatoPlayerColor.dsHome].Set(this[i, TSolvatoPlayerColor.dsHome].Count, this[i, TSolvatoPlayerColor.dsHome].Color);
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            // Reads the same layout Serialize writes: one bool, then 26 checker records.
            this.Reflect = reader.ReadBoolean();
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Deserialize(reader);
            }
        }

        public bool Equal(ISolvatoBoardPosition anOtherBoard)
        {
            for (int i = 0; i <= 25; i++)
            {
                int count = this[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor color = this[i, TSolvatoPlayerColor.dsHome].Color;
                int otherCount = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Count;
                TSolvatoPlayerColor otherColor = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Color;
                // Both count and colour must match. A slot painted dsBoth by ReadState therefore
                // never equals a slot holding a concrete colour.
                if ((count != otherCount) || (color != otherColor))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Colours are compared exactly, the same as Equal.
        /// </summary>
        public bool AbsEqual(ISolvatoBoardPosition anOtherBoard)
        {
            return this.Equal(anOtherBoard);
        }

        public int GetPips(TSolvatoPlayerColor aPlayerId)
        {
            int pips = 0;
            for (int i = 0; i < 25; i++)
            {
                if (this[i, aPlayerId].Color == aPlayerId)
                {
                    // Pips are measured in the player's own view. For example, 15 opponent
                    // checkers at opponent position 1 give 15 × 24 = 360, and that position is raw
                    // slot 13.
                    pips += (25 - i) * this[i, aPlayerId].Count;
                }
            }
            return pips;
        }

        public bool HasCheckerInBar(TSolvatoPlayerColor aPlayerId)
        {
            // For the opponent this reads slot 25.
            return (this[0, aPlayerId].Count != 0);
        }

        public bool Like(ISolvatoBoardPosition anOtherBoard)
        {
            for (int i = 0; i <= 25; i++)
            {
                int count = this[i, TSolvatoPlayerColor.dsHome].Count;
                int otherCount = anOtherBoard[i, TSolvatoPlayerColor.dsHome].Count;
                // Fails when the counts differ and either this board has fewer, or the other count
                // is neither IndicatorsHalfCount nor one less. For example, 7 against 7 passes,
                // while 4 against 7 always fails.
                if ((count != otherCount) && ((count < otherCount) || ((otherCount != TSolvatoConst.IndicatorsHalfCount) && (otherCount != TSolvatoConst.IndicatorsHalfCount - 1))))
                {
                    return false;
                }
            }
            return true;
        }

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
            // For example, 12 of the player's checkers on positions 0..24 give 3 off. Slots
            // painted dsBoth by ReadState match no player, so they count as off.
            return (15 - onBoard);
        }

        public void ReadState(TSolvatoStateList fStates, int anIndex)
        {
            TSolvatoStateArray state = fStates.GetState(anIndex);
            if (state != null)
            {
                for (int i = 0; i < 26; i++)
                {
                    // Counts are copied in raw slot order without the opponent mapping.
                    this.FPositions[i].Count = state.State[i];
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
                    // Runs after every slot is loaded, so it sees the complete snapshot.
                    this.ReflectState();
                }
            }
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(this.Reflect);
            for (int i = 0; i < 26; i++)
            {
                this.FPositions[i].Serialize(writer);
            }
        }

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
                        // Only dsHome is shifted. For example, 3 home checkers give 0x30 and 3
                        // opponent checkers give 0x03. A dsBoth slot is written like an opponent
                        // slot, so it reads back as dsOpponent.
                        slot = (byte) (slot << 4);
                    }
                    str += TSolvatoStringUtils.StrPrint(slot);
                }
                return str;
            }
            set
            {
                string StrValue = value;
                // Parsing stops when the string runs out, and unread slots keep their previous
                // contents.
                for (int i = 0; (StrValue != "") && (i < 26); i++)
                {
                    byte slot = TSolvatoStringUtils.StrScanfByte(ref StrValue);
                    if ((slot & 240) != 0)
                    {
                        this.FPositions[i].Color = TSolvatoPlayerColor.dsHome;
                        // A nonzero high nibble marks home, and the low nibble is dropped.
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
    }
}
