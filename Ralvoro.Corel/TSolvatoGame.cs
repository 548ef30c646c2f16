/*
 * Records one game: the start position text, the rolled dice as a digit string, the list of moves,
 * the Crawford flag and the outcome. NewGame resets and names the game, AddDice and AddMove grow
 * it during play, CancelMove drops the last move, and EndGame fixes the result and marks it over.
 * MoveString and PositionString read the record by step, with step 0 as the start. ToSgfString and
 * Serialize/Deserialize write it out; the binary result block is present exactly when the game is
 * over.
 */
using System;
using System.IO;
using System.Collections;
using Ralvoro.Types;
using Ralvoro.Interfaces;
using Ralvoro.MatchResults;
using Ralvoro.DiceSet;

namespace Ralvoro.Corel
{
    public class TSolvatoGame : ISolvatoSerializableObject
    {
        private string FStartPosition;
        /// <summary>
        /// Two digit characters per roll, in rolling order.
        /// </summary>
        private string FDiceString;
        private TSolvatoGameResult FGameResult;
        /// <summary>
        /// Stake after EndGame has scaled it by the win type; starts at 1.
        /// </summary>
        private byte FRateLevel;
        private byte FGameNo;
        private bool FIsOver;
        private bool FIsCrawford;

        public TSolvatoGameResult GameResult
        {
            get {
                return FGameResult;
            }
        }

        /// <summary>
        /// Also empties the move list and the dice string, so a new game starts from nothing.
        /// </summary>
        private void Clear()
        {
            FDiceString = "";
            FStartPosition = "";
            FGameResult = null;
            FIsOver = false;
            FRateLevel = 1;
            FIsCrawford = false;
            FGameNo = 0;
            moves.Clear();
        }

        public int MoveCount
        {
            get
            {
                return moves.Count;
            }
        }

        public byte GameNo
        {
            get {
                return FGameNo;
            }
        }

        public string StartPosition
        {
            get {
                return FStartPosition;
            }
        }

        public string DiceString
        {
            get {
                return FDiceString;
            }
        }

        public bool IsCrawford
        {
            get {
                return FIsCrawford;
            }
        }
        /// <summary>
        /// Holds TSolvatoMoveBase entries in play order.
        /// </summary>
        private ArrayList moves = new ArrayList();
        public TSolvatoGame()
        {
            Clear();
        }

        public void AddMove(TSolvatoMoveBase aMove)
        {
            moves.Add(aMove);
        }

        public TSolvatoMoveBase this[int index]
        {
            get
            {
                return moves[index] as TSolvatoMoveBase;
            }
        }


        /// <summary>
        /// Reads roll number index from the digit pairs. For example, with "6531", index 1 gives
        /// (3, 1). Subtracting 48 turns the characters '0'..'9' into their digits, and an index
        /// past the last pair returns null.
        /// </summary>
        public TSolvatoDice GetDice(int index)
        {
            if ((index < 0)||(index*2 >= FDiceString.Length))
            {
                return null;
            }
            else
            {
                return new TSolvatoDice(Convert.ToByte(FDiceString[index*2]-48), Convert.ToByte(FDiceString[index*2+1]-48));
            }
        }

        /// <summary>
        /// GetDice reads one character per die, so each die is expected to be a single digit.
        /// </summary>
        public void AddDice(byte aDie1, byte aDie2)
        {
            FDiceString += aDie1.ToString() + aDie2.ToString();
        }

        /// <summary>
        /// Removes only the last move; the dice string is left as it is.
        /// </summary>
        public bool CancelMove()
        {
            if (moves.Count > 0)
            {
                moves.RemoveAt(moves.Count - 1);
                return true;
            }
            return false;
        }

        public void NewGame(byte aGameNo, string aStartPosition, bool isCrawford)
        {
            Clear();
            FGameNo = aGameNo;
            FStartPosition = aStartPosition;
            FIsOver = false;
            this.FIsCrawford = isCrawford;
        }

        /// <summary>
        /// The stake is doubled for a gammon and tripled for a backgammon, so stake 2 becomes 4 or
        /// 6; byte arithmetic wraps, so 128 doubled gives 0. The result object gets the unscaled
        /// aRateLevel, and the rate-pass override to a single win comes after the scaling.
        /// </summary>
        public void EndGame(TSolvatoPlayerColor aWinnerId, byte aRateLevel, int CheckersLeft, bool IsRatePass, TSolvatoGameWinType WinType)
        {
            this.FRateLevel = aRateLevel;
            switch (WinType)
            {
                case TSolvatoGameWinType.SolvatoWinTypeGammon:
                    FRateLevel <<=1;
                    break;
                case TSolvatoGameWinType.SolvatoWinTypeBackgammon:
                    FRateLevel *= 3;
                    break;
            }
            if (IsRatePass)
                WinType = TSolvatoGameWinType.SolvatoWinTypeSingle;
            FGameResult = new TSolvatoGameResult(aWinnerId, CheckersLeft, aRateLevel, WinType);
            FIsOver = true;
        }

        /// <summary>
        /// Gives "game #N" before the end and adds the winner's color text and points after it.
        /// </summary>
        public override string ToString()
        {
            if (FGameResult == null)
            {
                return string.Format("game #{0}", this.FGameNo);
            }
            else
            {
                return string.Format("game #{0} {1} wins {2}", this.FGameNo
                                     , TSolvatoPlayerColorUtils.GetPlayerColorString(FGameResult.Winner)
                                     , FGameResult.WinnerPoints);
            }
        }

        /// <summary>
        /// The Crawford tag is added to the match head, the dice string goes in a [dice:...]
        /// property, and each move's SGF lines follow, each ended by a line feed and all wrapped in
        /// parentheses.
        /// </summary>
        public string  ToSgfString(string aMatchHead)
        {
            if (IsCrawford)
                aMatchHead += "RU[Crawford:CrawfordGame]";
            string result = string.Format("({0}[dice:{1}]\n", aMatchHead, FDiceString);
            for (int m = 0; m < moves.Count; m++)
            {
                foreach(string sgfMove in (moves[m] as TSolvatoMoveBase).ToSgfString())
                {
                    result += sgfMove + (char)(10);
                }
            }
            result += ")";
            return result;
        }

        public string MoveString(int index)
        {
            // Step 0 is the start; step n shows move n-1.
            if (index==0) return "Start position";
            return moves[index-1].ToString();
        }

        public string PositionString(int index)
        {
            if (index==0) return this.FStartPosition;
            // Step n reads move n-1, which must be a TSolvatoActionBase to carry a position.
            return (moves[index-1] as TSolvatoActionBase).PositionString;
        }

        /// <summary>
        /// The write order is the format Deserialize reads back. The result block is written when a
        /// result exists but read when FIsOver is set, and EndGame sets both together.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(this.FStartPosition);//string Blob
            writer.Write(this.FDiceString); //string Blob
            writer.Write(this.FRateLevel);//byte
            writer.Write(this.FGameNo);//byte
            writer.Write(this.FIsCrawford);//bool
            writer.Write(this.FIsOver);//bool
            if (this.FGameResult != null)
            {
                writer.Write(this.FGameResult.CheckersRemained);//Int32
                writer.Write(this.FGameResult.Doubler);//byte
                writer.Write((byte)this.FGameResult.Winner);//byte
                writer.Write((byte)this.FGameResult.WinType);//byte
            }
            writer.Write(moves.Count);//int32
            for (int m = 0; m < moves.Count; m++)
            {
                (moves[m] as TSolvatoMoveBase).Serialize(writer);
            }
        }

        /// <summary>
        /// Moves are rebuilt by TSolvatoGameMoveFactory, and any it returns as null are skipped, so
        /// MoveCount can end up below the stored count.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            this.FStartPosition = reader.ReadString();//string Blob
            this.FDiceString = reader.ReadString(); //string Blob
            this.FRateLevel = reader.ReadByte();//byte
            this.FGameNo = reader.ReadByte();//byte
            this.FIsCrawford = reader.ReadBoolean();
            this.FIsOver = reader.ReadBoolean();//bool
            if (FIsOver)
            {
                int remainedCheckers = reader.ReadInt32();
                byte rateLevel = reader.ReadByte();
                byte winner = reader.ReadByte();
                byte winType = reader.ReadByte();
                this.FGameResult = new TSolvatoGameResult((TSolvatoPlayerColor)winner, remainedCheckers, rateLevel, (TSolvatoGameWinType)winType);
            }
            else
                this.FGameResult = null;
            int movesCount = reader.ReadInt32();
            moves.Clear();
            for (int m = 0; m < movesCount; m++)
            {
                TSolvatoMoveBase moveNode = TSolvatoGameMoveFactory.DeserializeMove(reader);
                if (moveNode != null)
                    moves.Add(moveNode);
            }
        }
    }
} // Ralvoro.Corel
