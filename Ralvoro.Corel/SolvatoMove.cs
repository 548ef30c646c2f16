/*
 * Records game actions: a checker move, a skipped roll, a double and a game end. Each converts to
 * a readable line, to SGF tokens, to the compact text of ToJFString and to a binary record. Every
 * Serialize writes the base fields first, starting with the ActionType byte. The base Deserialize
 * does not read that byte, because DeserializeMove consumes it to pick the class and then calls
 * Deserialize on a blank instance. ParseSgfMove turns one SGF token at a time into an action and
 * carries a doubling sequence across calls through aMove and aRate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
    public abstract class TSolvatoActionBase
    {
        /// <summary>
        /// Each subclass constructor sets this, and Serialize writes it first so DeserializeMove
        /// can choose the class.
        /// </summary>
        public TSolvatoActionType ActionType;
        public String PositionString = "";

        public abstract String[] ToSgfString();
        public abstract String ToJFString();
        public abstract bool ParseSgfString(String aStr);

        protected TSolvatoActionBase()
        {
        }
    }

    public abstract class TSolvatoMoveBase : TSolvatoActionBase, ISolvatoSerializableObject
    {
        public TSolvatoPlayerColor PlayerId;
        public byte MoveNo;
        public short Seconds;

        protected TSolvatoMoveBase()
        {
        }

        protected TSolvatoMoveBase(TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds)
        {
            PlayerId = aPlayerId;
            MoveNo = aMoveNo;
            Seconds = aSeconds;
        }

        /// <summary>
        /// Writes the type byte, position string, player byte, move number and seconds. Deserialize
        /// reads the same fields except the type byte, so the two methods must change together.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write((Byte)ActionType);
            writer.Write(PositionString);
            writer.Write((Byte)PlayerId);
            writer.Write(MoveNo);
            writer.Write(Seconds);
        }

        public virtual void Deserialize(System.IO.BinaryReader reader)
        {
            // The ActionType byte has already been consumed by
            // TSolvatoGameMoveFactory.DeserializeMove when this runs.
            PositionString = reader.ReadString();
            PlayerId = (TSolvatoPlayerColor)reader.ReadByte();
            MoveNo = reader.ReadByte();
            Seconds = reader.ReadInt16();
        }

    }

    public class TSolvatoMoveMove : TSolvatoMoveBase
    {
        public byte Die1;
        public byte Die2;
        public bool HasAlternativeDice;
        public String PositionBeforeMove = "";
        public String PositionAfterMove = "";
        /// <summary>
        /// There are always four slots, and every constructor fills each one. ToString and
        /// ToJFString skip slots whose IsEmpty is true.
        /// </summary>
        public TSolvatoMovement[] Movements = new TSolvatoMovement[4];

        /// <summary>
        /// Builds a blank instance for DeserializeMove; the slots must already exist because
        /// Deserialize assigns their fields in place.
        /// </summary>
        internal TSolvatoMoveMove() : base()
        {
            ActionType = TSolvatoActionType.atMove;

            for (int i = 0; i < 4; i++)
            {
                Movements[i] = new TSolvatoMovement();
            }
        }

        /// <summary>
        /// A null aMove leaves the dice at 0 and the four slots empty. Otherwise the dice, the
        /// alternative-dice flag, the position strings (when present) and all four movements are
        /// copied from aMove.
        /// </summary>
        public TSolvatoMoveMove(TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds, TSolvatoMove aMove)
            : base(aPlayerId, aMoveNo, aSeconds)
        {
            ActionType = TSolvatoActionType.atMove;

            if (aMove != null)
            {
                Die1 = aMove.GetDie(1);
                Die2 = aMove.GetDie(2);
                HasAlternativeDice = aMove.HasAlternativeDice;
                if (aMove.PositionAfterMove != null)
                {
                    PositionAfterMove = aMove.PositionAfterMove.StateString;
                }
                if (aMove.PositionBeforeMove != null)
                {
                    PositionBeforeMove = aMove.PositionBeforeMove.StateString;
                }

                for (int i = 0; i < 4; i++)
                {
                    Movements[i] =
                        new TSolvatoMovement(aMove.Movement(i).MoveFrom, aMove.Movement(i).MoveTo,
                            aMove.Movement(i).Color, aMove.Movement(i).Strike);
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    Movements[i] = new TSolvatoMovement();
                }
            }
        }

        /// <summary>
        /// Replaces only the dice and movements; HasAlternativeDice and both position strings keep
        /// their old values.
        /// </summary>
        public void Change(TSolvatoMove aMove)
        {
            Die1 = aMove.GetDie(1);
            Die2 = aMove.GetDie(2);
            for (int i = 0; i < 4; i++)
            {
                Movements[i] =
                    new TSolvatoMovement(aMove.Movement(i).MoveFrom, aMove.Movement(i).MoveTo,
                        aMove.Movement(i).Color, aMove.Movement(i).Strike);
            }
        }

        /// <summary>
        /// Each point prints as 25 minus the stored value. A from of 0 prints bar, a to above 24
        /// prints off, a strike adds *, and a trailing * after the dice marks HasAlternativeDice.
        /// For example, MoveNo 5 with dice 3 and 1 and movements 1 to 4 and 4 to 5 gives
        /// 05:&lt;short color&gt;(3,1) 24/21;21/20.
        /// </summary>
        public override string ToString()
        {
            char separator = ' ';
            String moveString = "{0:D2}:{1}({2},{3})";
            if (HasAlternativeDice) moveString = "{0:D2}:{1}({2},{3})*";
            String s = String.Format(moveString, MoveNo,
                TSolvatoPlayerColorUtils.GetPlayerShortColorString(PlayerId), Die1, Die2);
            for (int i = 0; i < 4; i++)
            {
                if (!Movements[i].IsEmpty)
                {
                    if (Movements[i].MoveFrom == 0)
                    {
                        s += String.Format("{0}bar/{1}{2}", separator, 25 - Movements[i].MoveTo,
                            Movements[i].Strike ? "*" : "");
                    }
                    else if (Movements[i].MoveTo > 24)
                    {
                        s += String.Format("{0}{1}/off", separator, 25 - Movements[i].MoveFrom);
                    }
                    else
                    {
                        s += String.Format("{0}{1}/{2}{3}", separator,
                            25 - Movements[i].MoveFrom, 25 - Movements[i].MoveTo,
                            Movements[i].Strike ? "*" : "");
                    }
                    // The first movement follows a space and later ones follow a semicolon.
                    separator = ';';
                }
            }
            return s;
        }

        /// <summary>
        /// Encodes one movement as two letters, or as nothing when MoveTo is 0. For black, point p
        /// becomes char 97 + p - 1, so 1 is a and 24 is x. For white the scale is reversed as 97 +
        /// (24 - p), so 1 is x and 24 is a. A from of 0 becomes y and a to of 25 or more becomes z.
        /// For example, black 1 to 6 gives af and white 1 to 6 gives xs.
        /// </summary>
        private String GetSgfMoveString(Boolean IsBlack, int MoveFrom, int MoveTo)
        {
            String result = "";
            if (IsBlack)
            {
                if (MoveTo != 0)
                {
                    if (MoveFrom == 0)
                    {
                        result = "y";
                    }
                    else
                    {
                        result = Convert.ToString((Char)(MoveFrom - 1 + 97));
                    }

                    // MoveTo cannot be 0 (because we checked it at the previous step
                    if (MoveTo >= 25)
                    {
                        result += "z";
                    }
                    else
                    {
                        result += (Char)((97 + MoveTo - 1));
                    }
                }
            }
            else
            {
                if (MoveTo != 0)
                {
                    if (MoveFrom == 0)
                    {
                        result = "y";
                    }
                    else
                    {
                        result = Convert.ToString((Char)(97 + (24 - MoveFrom)));
                    }

                    // MoveTo cannot be 0 (because we checked it at the previous step
                    if (MoveTo >= 25)
                    {
                        result += "z";
                    }
                    else
                    {
                        result += (Char)((121 - MoveTo));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Inverts GetSgfMoveString according to PlayerId: y is 0, z is 25, and a to x are 1 to 24
        /// for black and 24 down to 1 for white (white x gives 25 - 24 = 1). Any other char gives
        /// -1, and PlayerId must be set before parsing.
        /// </summary>
        private int ConvertSgfCharToInt(char aSymbol)
        {
            int result = -1;
            if (aSymbol == 'y')
            {
                return 0;
            }
            if (aSymbol == 'z')
            {
                return 25;
            }
            if (aSymbol >= 'a' && aSymbol <= 'x')
            {
                result = ((byte)aSymbol - 97 + 1);
                if (PlayerId == TSolvatoPlayerColor.WHITE)
                {
                    return 25 - result;
                }
                else
                {
                    return result;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds one token from the dice, then the movement letters, then the seconds. Black with
        /// dice 3 and 1, movements 1 to 4 and 4 to 5, and 12 seconds gives ;B[31adde]BL[12]. A
        /// PlayerId that is neither colour leaves the format empty, so the token is an empty
        /// string.
        /// </summary>
        public override string[] ToSgfString()
        {
            String pos = "";
            switch (PlayerId)
            {
                case TSolvatoPlayerColor.BLACK:
                    pos = ";B[{0}{1}{2}]BL[{3}]";
                    break;
                case TSolvatoPlayerColor.WHITE:
                    pos = ";W[{0}{1}{2}]WL[{3}]";
                    break;
            }

            String MovesString =
                GetSgfMoveString(
                    PlayerId == TSolvatoPlayerColor.BLACK,
                    Movements[0].MoveFrom, Movements[0].MoveTo);
            MovesString += GetSgfMoveString(
                PlayerId == TSolvatoPlayerColor.BLACK,
                Movements[1].MoveFrom, Movements[1].MoveTo);
            MovesString += GetSgfMoveString(
                PlayerId == TSolvatoPlayerColor.BLACK,
                Movements[2].MoveFrom, Movements[2].MoveTo);
            MovesString += GetSgfMoveString(
                PlayerId == TSolvatoPlayerColor.BLACK,
                Movements[3].MoveFrom, Movements[3].MoveTo);

            String[] result
                = new String[] { String.Format(pos, Die1, Die2, MovesString, Seconds) };

            return result;
        }

        /// <summary>
        /// Uses the same point numbering as ToString, but the bar is 25 and off is 0, every
        /// movement follows a space, and the dice pair comes first; the example move gives 31:
        /// 24/21 21/20.
        /// </summary>
        public override string ToJFString()
        {
            char separator = ' ';
            String s = "";
            for (int i = 0; i < 4; i++)
            {
                if (!Movements[i].IsEmpty)
                {
                    if (Movements[i].MoveFrom == 0)
                    {
                        s += String.Format("{0}25/{1}{2}", separator, 25 - Movements[i].MoveTo,
                            Movements[i].Strike ? "*" : "");
                    }
                    else if (Movements[i].MoveTo > 24)
                    {
                        s += String.Format("{0}{1}/0", separator, 25 - Movements[i].MoveFrom);
                    }
                    else
                    {
                        s += String.Format("{0}{1}/{2}{3}", separator,
                            25 - Movements[i].MoveFrom, 25 - Movements[i].MoveTo,
                            Movements[i].Strike ? "*" : "");
                    }
                    separator = ' ';
                }
            }
            return String.Format("{0}{1}:{2}", Die1, Die2, s);
        }

        /// <summary>
        /// Reads two dice digits, then letter pairs into Movements until fewer than two chars
        /// remain or four slots are filled; a leftover odd char is ignored. Strike is not set, and
        /// slots past the last pair keep their previous values. A non-digit die makes Byte.Parse
        /// throw, and otherwise the result is always true.
        /// </summary>
        public override bool ParseSgfString(String aStr)
        {
            Die1 = Byte.Parse(aStr.Substring(0, 1));
            Die2 = Byte.Parse(aStr.Substring(1, 1));
            aStr = aStr.Substring(2);
            for (int i = 0; aStr.Length >= 2 && i < 4; aStr = aStr.Substring(2), i++)
            {
                Movements[i].MoveFrom = ConvertSgfCharToInt(aStr[0]);
                Movements[i].MoveTo = ConvertSgfCharToInt(aStr[1]);
                Movements[i].Color = this.PlayerId;
            }
            return true;
        }

        /// <summary>
        /// After the base fields come the dice, the flag and both position strings. Then each slot
        /// writes from, to, a colour byte and a 1/0 strike byte. Deserialize reads from and to as
        /// Int32 and the strike as byte == 1, so widths and order must stay matched.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(Die1);
            writer.Write(Die2);
            writer.Write(HasAlternativeDice);
            writer.Write(PositionBeforeMove);
            writer.Write(PositionAfterMove);
            for (int i = 0; i < 4; i++)
            {
                writer.Write(this.Movements[i].MoveFrom);
                writer.Write(this.Movements[i].MoveTo);
                writer.Write((Byte)(this.Movements[i].Color));
                writer.Write((Byte)(this.Movements[i].Strike ? 1 : 0));
            }
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            Die1 = reader.ReadByte();
            Die2 = reader.ReadByte();
            HasAlternativeDice = reader.ReadBoolean();
            PositionBeforeMove = reader.ReadString();
            PositionAfterMove = reader.ReadString();
            for (int i = 0; i < 4; i++)
            {
                this.Movements[i].MoveFrom = reader.ReadInt32();
                this.Movements[i].MoveTo = reader.ReadInt32();
                this.Movements[i].Color = (TSolvatoPlayerColor)reader.ReadByte();
                this.Movements[i].Strike = (reader.ReadByte() == 1);
            }
        }

    }

    /// <summary>   Class for process TSolvatoMove exception. </summary>
    public class TSolvatoSkipMove : TSolvatoMoveBase
    {
        /// <summary>
        /// A skip keeps only the dice and has no movements.
        /// </summary>
        public byte Die1;
        public byte Die2;

        public TSolvatoSkipMove() : base()
        {
            ActionType = TSolvatoActionType.atSkipMove;
        }

        /// <summary>   Constructor TSolvatoSkipMove by move info. </summary>
        /// <param name="aMove">    The move. </param>
        public TSolvatoSkipMove(TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds, TSolvatoMove aMove)
            : base(aPlayerId, aMoveNo, aSeconds)
        {
            ActionType = TSolvatoActionType.atSkipMove;

            // A null aMove leaves both dice at 0.
            if (aMove != null)
            {
                Die1 = aMove.GetDie(1);
                Die2 = aMove.GetDie(2);
            }
        }

        public override string ToString()
        {
            String s = String.Format("{0:D2}:{1}({2},{3}) skip move", MoveNo,
                TSolvatoPlayerColorUtils.GetPlayerShortColorString(PlayerId), Die1, Die2);
            return s;
        }

        /// <summary>
        /// Writes one token holding just the dice, for example ;W[52], with no seconds, unlike a
        /// move.
        /// </summary>
        public override string[] ToSgfString()
        {
            String pos = "";
            switch (PlayerId)
            {
                case TSolvatoPlayerColor.BLACK:
                    pos = ";B[{0}{1}]";
                    break;
                case TSolvatoPlayerColor.WHITE:
                    pos = ";W[{0}{1}]";
                    break;
            }

            String[] result
                = new String[] { String.Format(pos, Die1, Die2) };

            return result;
        }

        public override string ToJFString()
        {
            return String.Format("{0}{1}:", Die1, Die2);
        }

        /// <summary>
        /// Reads only the two dice digits; ParseSgfMove routes two-char tokens here.
        /// </summary>
        public override bool ParseSgfString(String aStr)
        {
            Die1 = Byte.Parse(aStr.Substring(0, 1));
            Die2 = Byte.Parse(aStr.Substring(1, 1));
            return true;
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(Die1);
            writer.Write(Die2);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            base.Deserialize(reader);
            Die1 = reader.ReadByte();
            Die2 = reader.ReadByte();
        }

    }

    public class TSolvatoDoubleMove : TSolvatoMoveBase
    {
        /// <summary>
        /// RateLevel is stored as given, while Beaver and Take shape the ToString and ToSgfString
        /// output.
        /// </summary>
        public byte RateLevel = 0;
        public bool Beaver = false;
        public bool Take = false;

        public TSolvatoDoubleMove()
            : base()
        {
            ActionType = TSolvatoActionType.atDouble;
        }

        public TSolvatoDoubleMove(TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds,
            byte aRateLevel, bool aTake, bool aBeaver)
            :
            base(aPlayerId, aMoveNo, aSeconds)
        {
            ActionType = TSolvatoActionType.atDouble;
            RateLevel = aRateLevel;
            Take = aTake;
            Beaver = aBeaver;
        }

        /// <summary>
        /// Beaver with Take ends in beaver; take, and Beaver alone ends in beaver; pass. Otherwise
        /// Take alone picks take or pass, as in 07:&lt;short color&gt; doubles to 4; take.
        /// </summary>
        public override string ToString()
        {
            String s;
            if ((Beaver) && (Take))
            {
                s = String.Format(
                    "{0:D2}:{1} doubles to {2}; beaver; take",
                    MoveNo,
                    TSolvatoPlayerColorUtils.GetPlayerShortColorString(PlayerId),
                    RateLevel);
            }
            else if (Beaver)
            {
                s = String.Format(
                    "{0:D2}:{1} doubles to {2}; beaver; pass",
                    MoveNo,
                    TSolvatoPlayerColorUtils.GetPlayerShortColorString(PlayerId),
                    RateLevel);
            }
            else
            {
                s = String.Format(
                    "{0:D2}:{1} doubles to {2}; {3}",
                    MoveNo,
                    TSolvatoPlayerColorUtils.GetPlayerShortColorString(PlayerId),
                    RateLevel,
                    Take == true ? "take" : "pass");
            }
            return s;
        }

        /// <summary>
        /// Emits up to three tokens: the double by this player, an optional beaver by the opponent,
        /// and take or drop. After a beaver the reply is attributed back to the doubler, so white
        /// doubling, black beavering and a take give ;W[double], ;B[beaver], ;W[take]. A PlayerId
        /// of neither colour leaves both attributes empty.
        /// </summary>
        public override string[] ToSgfString()
        {
            List<String> result = new List<String>();

            String AttributeForThisPlayer = "";
            String AttributeForOtherPlayer = "";

            switch (this.PlayerId)
            {
                case TSolvatoPlayerColor.WHITE:
                    AttributeForThisPlayer = ";W";
                    AttributeForOtherPlayer = ";B";
                    break;
                case TSolvatoPlayerColor.BLACK:
                    AttributeForThisPlayer = ";B";
                    AttributeForOtherPlayer = ";W";
                    break;
            }
            result.Add(String.Format("{0}[double]", AttributeForThisPlayer));
            if (Beaver)
            {
                result.Add(AttributeForOtherPlayer + "[beaver]");
                AttributeForOtherPlayer = AttributeForThisPlayer;
            }
            if (Take)
            {
                result.Add(AttributeForOtherPlayer + "[take]");
            }
            else
            {
                result.Add(AttributeForOtherPlayer + "[drop]");
            }
            return result.ToArray();
        }

        /// <summary>
        /// Every call throws; doubles have no compact form here.
        /// </summary>
        public override string ToJFString()
        {
            throw new Exception("You don't need to use this function for type TSolvatoDoubleMove");
        }

        /// <summary>
        /// Always throws; ParseSgfMove builds doubles token by token instead.
        /// </summary>
        public override bool ParseSgfString(String aStr)
        {
            throw new NotSupportedException();
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(RateLevel);
            writer.Write(Beaver);
            writer.Write(Take);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            RateLevel = reader.ReadByte();
            Beaver = reader.ReadBoolean();
            Take = reader.ReadBoolean();
        }

    }

    public class TSolvatoGameEndMove : TSolvatoMoveBase
    {

        public byte RateLevel = 0;

        public TSolvatoGameEndMove()
            : base()
        {
            ActionType = TSolvatoActionType.atGameEnd;
        }

        public TSolvatoGameEndMove(TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds,
            byte aRateLevel)
            :
            base(aPlayerId, aMoveNo, aSeconds)
        {
            ActionType = TSolvatoActionType.atGameEnd;
            RateLevel = aRateLevel;
        }

        /// <summary>
        /// Names the winner by colour only; RateLevel appears in ToJFString instead.
        /// </summary>
        public override string ToString()
        {
            String s = String.Format("{0} wins",
                TSolvatoPlayerColorUtils.GetPlayerColorString(PlayerId));
            return s;
        }

        /// <summary>
        /// A game end has no SGF token, so a single empty string is returned.
        /// </summary>
        public override string[] ToSgfString()
        {
            return new string[] { "" };
        }

        public override string ToJFString()
        {
            return String.Format(" Wins {0} points", RateLevel);
        }

        public override bool ParseSgfString(String aStr)
        {
            throw new NotSupportedException();
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(RateLevel);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            RateLevel = reader.ReadByte();
        }

    }

    /// <summary>
    /// Creates actions by type, from SGF tokens, or from a binary stream.
    /// </summary>
    public class TSolvatoGameMoveFactory
    {
        /// <summary>
        /// aParams must match the type: a TSolvatoMove (or null) for moves and skips; byte, bool, bool
        /// for a double; and one byte for a game end. Boxed values of other types throw when
        /// unboxed.
        /// </summary>
        public static TSolvatoMoveBase CreateMove(TSolvatoActionType aMoveType, TSolvatoPlayerColor aPlayerId,
            byte aMoveNo, short aSeconds, object[] aParams)
        {
            // Every known type reads aParams[0], so the array needs at least one element even when
            // the move is null. An unknown type returns null without touching aParams.
            switch (aMoveType)
            {
                case TSolvatoActionType.atMove:
                    return new TSolvatoMoveMove(aPlayerId, aMoveNo, aSeconds, aParams[0] as TSolvatoMove);
                case TSolvatoActionType.atSkipMove:
                    return new TSolvatoSkipMove(aPlayerId, aMoveNo, aSeconds, aParams[0] as TSolvatoMove);
                case TSolvatoActionType.atDouble:
                    return new TSolvatoDoubleMove(aPlayerId, aMoveNo, aSeconds,
                        (byte)(aParams[0]), (bool)(aParams[1]), (bool)(aParams[2]));
                case TSolvatoActionType.atGameEnd:
                    return new TSolvatoGameEndMove(aPlayerId, aMoveNo, aSeconds, (byte)(aParams[0]));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles one SGF token and returns whether aMove is complete. A double token doubles
        /// aRate, stores the new rate in a fresh TSolvatoDoubleMove and returns false. A beaver
        /// token marks that move and doubles aRate again; a take or drop token sets Take and
        /// returns true. These last three expect aMove to hold the double from an earlier double
        /// token. For example, aRate 1 becomes 2 after double and 4 after beaver, and the byte
        /// casts wrap in the default unchecked context, so 128 doubled becomes 0.
        /// </summary>
        public static bool ParseSgfMove(TSolvatoPlayerColor aPlayerId, String aStr,
            ref TSolvatoMoveBase aMove, byte aMoveNo, short aSeconds, ref byte aRate)
        {
            // Keywords match regardless of case.
            switch (aStr.ToLower())
            {
                case "double":
                    aRate = (byte)(aRate*2);
                    aMove = new TSolvatoDoubleMove(aPlayerId, aMoveNo, aSeconds, aRate, false, false);
                    return false;
                case "beaver":
                    (aMove as TSolvatoDoubleMove).Beaver = true;
                    aRate = (byte)(aRate*2);
                    return false;
                case "take":
                    (aMove as TSolvatoDoubleMove).Take = true;
                    return true;
                case "drop":
                    (aMove as TSolvatoDoubleMove).Take = false;
                    return true;
                default:
                    break;
            }

            // Any other token is a skip when it is exactly two chars (dice only) and a move
            // otherwise. Both get their PlayerId before parsing, which ConvertSgfCharToInt needs.
            if (aStr.Length == 2)
            {
                aMove = new TSolvatoSkipMove(aPlayerId, aMoveNo, aSeconds, null);
                aMove.ParseSgfString(aStr);
            }
            else
            {
                aMove = new TSolvatoMoveMove(aPlayerId, aMoveNo, aSeconds, null);
                aMove.ParseSgfString(aStr);
            }

            return true;
        }

        /// <summary>
        /// Reads the ActionType byte that Serialize writes first, creates a blank instance of that
        /// class and lets it read the rest. An unknown type returns null with only that byte
        /// consumed.
        /// </summary>
        public static TSolvatoMoveBase DeserializeMove(BinaryReader reader)
        {
            TSolvatoActionType ActionType = (TSolvatoActionType)reader.ReadByte();
            TSolvatoMoveBase result;
            switch (ActionType)
            {
                case TSolvatoActionType.atDouble:
                    result = new TSolvatoDoubleMove();
                    break;
                case TSolvatoActionType.atGameEnd:
                    result = new TSolvatoGameEndMove();
                    break;
                case TSolvatoActionType.atSkipMove:
                    result = new TSolvatoSkipMove();
                    break;
                case TSolvatoActionType.atMove:
                    result = new TSolvatoMoveMove();
                    break;
                default:
                    result = null;
                    break;
            }
            if (result != null)
            {
                result.Deserialize(reader);
            }
            return result;
        }
    }

}
