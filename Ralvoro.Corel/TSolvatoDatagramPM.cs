using System;
using Ralvoro.Utils;


namespace Ralvoro.Corel
{
    /// <summary>
    /// Class for Play Move Datagram.
    /// </summary>
    public class TSolvatoDatagramPM : TSolvatoDatagram
    {
        /// <summary>
        /// String Identifier. Always 'P'.
        /// </summary>
        public byte P = 0;

        /// <summary>
        /// String Identifier. Always 'M'.
        /// </summary>
        public byte M = 0;

        /// <summary>
        /// Z stands for zero length moves (starting and ending point are equal).
        /// </summary>
        public ushort Z = 0;

        /// <summary>
        /// Array of 13 short cardinal numbers describing the moving checkers.
        /// </summary>
        public ushort[] F = new ushort[13];

        /// <summary>
        /// One or two short cardinal numbers.
        /// </summary>
        public ushort T1 = 0;

        /// <summary>
        /// Normally 0 but set to T1 value in case of no moving. Normally 0, used like T1 when no moving.
        /// </summary>
        public ushort T2 = 0;

        /// <summary>
        /// If U is grater than zero, then one or more checkers have been off the board. U is the number of them.
        /// </summary>
        public ushort U = 0;

        /// <summary>
        /// The Corel's name for U: the dice of the current roll, as Die1*10+Die2.
        /// </summary>
        public ushort DieCombination { get { return U; } set { U = value; } }

        /// <summary>
        /// Unique Id.
        /// </summary>
        public Int32 Id = 0;

        /// <summary>
        /// Return a clone of the datagram.
        /// </summary>
        /// <returns>Cloned datagram.</returns>
        override public TSolvatoDatagram Clone()
        {
            // F gets its own array so the clone and the original never share move data.
            TSolvatoDatagramPM res = new TSolvatoDatagramPM();
            res.STX = this.STX;
            res.ETX = this.ETX;
            res.P = this.P;
            res.M = this.M;
            res.Z = this.Z;
            res.T1 = this.T1;
            res.T2 = this.T2;
            res.U = this.U;
            res.Id = this.Id;
            // All 13 entries are copied one by one, because assigning F directly would make both
            // objects write to the same array.
            for (int i = 0; i < 13; i++)
            {
                res.F[i] = this.F[i];
            }
            return (res);
        }

        /// <summary>
        /// Parse PM.
        /// </summary>
        /// <param name="AStr">Datagramm without STX and ETX.</param>
        /// <returns>True in case of success.</returns>
        override public bool Parse(ref string AStr)
        {
            // Fields are read in the order ToString writes them: STX, 'P', 'M', then 18 numbers
            // each followed by one byte, and the last byte is stored as ETX.
            STX = TSolvatoStringUtils.ReadBinByte(ref AStr);
            P = TSolvatoStringUtils.ReadBinByte(ref AStr);
            M = TSolvatoStringUtils.ReadBinByte(ref AStr);
            Z = (ushort)TSolvatoStringUtils.ReadCardinal(ref AStr);
            // This drops the byte that follows Z; ToString writes a comma there.
            TSolvatoStringUtils.ReadBinByte(ref AStr);
            for (int i = 0; i < 13; i++)
            {
                F[i] = (ushort)TSolvatoStringUtils.ReadCardinal(ref AStr);
                // Each F value is followed by one byte, matching the comma written after every F
                // entry.
                TSolvatoStringUtils.ReadBinByte(ref AStr);
            }
            T1 = (ushort)TSolvatoStringUtils.ReadCardinal(ref AStr);
            TSolvatoStringUtils.ReadBinByte(ref AStr);
            T2 = (ushort)TSolvatoStringUtils.ReadCardinal(ref AStr);
            TSolvatoStringUtils.ReadBinByte(ref AStr);
            U = (ushort)TSolvatoStringUtils.ReadCardinal(ref AStr);
            TSolvatoStringUtils.ReadBinByte(ref AStr);
            // Id has no byte read after it, so the next byte read becomes ETX.
            Id = TSolvatoStringUtils.ReadCardinal(ref AStr);
            ETX = TSolvatoStringUtils.ReadBinByte(ref AStr);
            return (true);
        }

        /// <summary>
        /// Return the play move datagram.
        /// </summary>
        /// <returns>Play move datagram.</returns>
        override public String ToString()
        {
            String fl = "";
            int i;
            for (i = 0; i < 13; i++)
            {
                fl = fl + F[i] + ",";
            }
            // For Z=0, all F=1, T1=5, T2=0, U=0 and Id=7 this gives
            // "\x02PM0,1,1,1,1,1,1,1,1,1,1,1,1,1,5,0,0,7\x03". The trailing comma of fl separates
            // the last F entry from T1.
            String res = String.Format("\x02PM{0},{1}{2},{3},{4},{5}\x03", Z, fl, T1, T2, U, Id);
            return (res);
        }

    } // class TSolvatoDatagramPM


} // namespace Ralvoro.Corel
