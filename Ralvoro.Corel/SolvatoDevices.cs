/*
 * Decodes datagram strings from the device into typed objects and turns position reports into
 * board states. ParseDatagramString lets TSolvatoDatagram.ParseDatagramm pick the LED, PM or DISP
 * class from the leading bytes and parse it, and only PM datagrams are acted on. The 13 words in F
 * of a PM datagram become candidate board states that replace the board's list. Then nonzero
 * button codes go to the automaton, white before black. BoardAutomat must be set before a PM
 * datagram arrives.
 */
using System;
using System.IO.Ports;
using Ralvoro.Types;
using Ralvoro.Utils;

namespace Ralvoro.Corel
{
    public class TSolvatoDatagramHandler
    {
        private TSolvatoBoardAutomat FBoardAutomat;

        private void OnRecieveDatagramPM(TSolvatoDatagramPM dg)
        {
            TSolvatoStateList NewList = new TSolvatoStateList();

            NewList.AddState(new TSolvatoStateArray());

            // Word i fills slots 12 - i and 13 + i, so i = 0 writes slots 12 and 13 and i = 12
            // writes slots 0 and 25, which covers all 26 slots.
            for (int i = 0; i < 13; i++)
            {
                // With IndicatorsCount at 13, IndicatorsHalfCount is 7, so n counts bits 6 to 12
                // and m counts bits 0 to 6; bit 6 is the edge of both ranges.
                int n = TSolvatoPlayerColorUtils.GetBitsCount(dg.F[i],
                    TSolvatoConst.IndicatorsHalfCount-1, TSolvatoConst.IndicatorsCount-1);
                int iwp = 12 - i;
                int m = TSolvatoPlayerColorUtils.GetBitsCount(dg.F[i],
                    0, TSolvatoConst.IndicatorsHalfCount-1);
                int iwo = 13 + i;

                // The counts go into every state built so far, including forks made for earlier
                // words.
                for (int j = 0; j < NewList.StateCount; j++)
                {
                    NewList.GetState(j).State[iwp] = n;
                    NewList.GetState(j).State[iwo] = m;
                }

                // When the boundary bit 6 is set, the list is doubled and its halves are adjusted
                // on different sides. In the upper half, an iwp count of 7 drops to 6; in the
                // lower half, an iwo count of 7 drops to 6.
                if ((dg.F[i] & (1 << (TSolvatoConst.IndicatorsHalfCount-1))) != 0)
                {
                    NewList.DoubleList();
                    TSolvatoStateArray ToBeCorrected;
                    for (int j = NewList.StateCount - 1; j > NewList.StateCount / 2 - 1; j--)
                    {
                        ToBeCorrected = NewList.GetState(j);
                        if (ToBeCorrected.State[iwp] == TSolvatoConst.IndicatorsHalfCount)
                        {
                            ToBeCorrected.State[iwp]--;
                        }
                    }
                    for (int j = NewList.StateCount / 2 - 1; j >= 0; j--)
                    {
                        ToBeCorrected = NewList.GetState(j);
                        if (ToBeCorrected.State[iwo] == TSolvatoConst.IndicatorsHalfCount)
                        {
                            ToBeCorrected.State[iwo]--;
                        }
                    }
                }
            }

            // Clearing first means no earlier candidate survives a PM datagram; the new state
            // objects are added as they are.
            FBoardAutomat.Board.BoardStateList.ClearList();
            for (int i = 0; i < NewList.StateCount; i++)
            {
                FBoardAutomat.Board.BoardStateList.AddState(NewList.GetState(i));
            }

            // A zero code means no button for that side; both posts carry the same U value.
            if (dg.T1 != 0)
            {
                FBoardAutomat.PostMessage((TSolvatoButtons)dg.T1, TSolvatoPlayerColor.WHITE, dg.U);
            }

            if (dg.T2 != 0)
            {
                FBoardAutomat.PostMessage((TSolvatoButtons)dg.T2, TSolvatoPlayerColor.BLACK, dg.U);
            }
        }

        public TSolvatoDatagramHandler()
        {
        }

        public void OnRecieveDatagramHandler(TSolvatoDatagram dg)
        {
            if (dg is TSolvatoDatagramPM)
            {
                OnRecieveDatagramPM(dg as TSolvatoDatagramPM);
            }
        }

        /// <summary>
        /// Returns aStr as left by the chosen Parse, which reads from it by ref.
        /// </summary>
        public String ParseDatagramString(String aStr)
        {
            TSolvatoDatagram dg = TSolvatoDatagram.ParseDatagramm(ref aStr);

            if (dg != null)
            {
                OnRecieveDatagramHandler(dg);
            }
            return aStr;
        }

        public TSolvatoBoardAutomat BoardAutomat
        {
            get { return FBoardAutomat; }
            set { FBoardAutomat = value; }
        }
    }

    public abstract class TSolvatoDatagram
    {
        public byte STX;
        public byte ETX;

        public abstract TSolvatoDatagram Clone();
        public abstract bool Parse(ref String AStr);

        /// <summary>
        /// Peeks through the copy Help, so AStr is untouched until Parse reads it from the start.
        /// The first byte is skipped and a second byte of 76 picks LED; otherwise a third byte of
        /// 77 picks PM and anything else picks DISP. Null comes back only when Parse returns false.
        /// </summary>
        public static TSolvatoDatagram ParseDatagramm(ref string AStr)
        {
            TSolvatoDatagram result;
            byte I;
            String Help = AStr;

            TSolvatoStringUtils.ReadBinByte(ref Help);
            I = TSolvatoStringUtils.ReadBinByte(ref Help);
            result = null;
            switch (I)
            {
                case 76:
                    result = new TSolvatoDatagramLED();
                    break;
                default:
                    if (TSolvatoStringUtils.ReadBinByte(ref Help) == 77)
                    {
                        result = new TSolvatoDatagramPM();
                    }
                    else
                    {
                        result = new TSolvatoDatagramDISP();
                    }
                    break;
            }

            if (result != null)
            {
                if (result.Parse(ref AStr))
                    return result;
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// These delimiters are defaults; LED Parse overwrites them with the bytes it reads.
        /// </summary>
        public TSolvatoDatagram()
        {
            STX = 0x02;
            ETX = 0x03;
        }
    }

    public class TSolvatoDatagramLED : TSolvatoDatagram
    {
        public byte L;
        public byte E;
        public byte D;
        public UInt16 L1;
        public UInt16 L2;

        public TSolvatoDatagramLED() : base() { }

        public override TSolvatoDatagram Clone()
        {
            TSolvatoDatagramLED result = new TSolvatoDatagramLED();
            result.STX = this.STX;
            result.ETX = this.ETX;
            result.L = this.L;
            result.E = this.E;
            result.D = this.D;
            result.L1 = this.L1;
            result.L2 = this.L2;
            return result;
        }

        /// <summary>
        /// Reads the start byte, three header bytes, two numbers and the end byte, in that order.
        /// The UInt16 casts keep only the low 16 bits of larger values, and the result is true
        /// whatever was read.
        /// </summary>
        public override bool Parse(ref String AStr)
        {
            STX = TSolvatoStringUtils.ReadBinByte(ref AStr);
            L = TSolvatoStringUtils.ReadBinByte(ref AStr);
            E = TSolvatoStringUtils.ReadBinByte(ref AStr);
            D = TSolvatoStringUtils.ReadBinByte(ref AStr);
            L1 = (UInt16)TSolvatoStringUtils.ReadCardinal(ref AStr);
            L2 = (UInt16)TSolvatoStringUtils.ReadCardinal(ref AStr);
            ETX = TSolvatoStringUtils.ReadBinByte(ref AStr);
            return true;
        }

        /// <summary>
        /// Uses only L1 and L2 with fixed delimiters, so L1 = 5 and L2 = 12 give \x02LED5,12\x03;
        /// STX, ETX, L, E and D are ignored.
        /// </summary>
        public override String ToString()
        {
            return String.Format("\x02LED{0},{1}\x03", L1, L2);
        }

    }
}
