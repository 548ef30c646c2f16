using System;
using Ralvoro.Utils;


namespace Ralvoro.Corel
{
    /// <summary>
    /// Class for Display Datagram.
    /// </summary>
    public class TSolvatoDatagramDISP : TSolvatoDatagram
    {
        /// <summary>
        /// String Identifier. Always 'P'.
        /// </summary>
        public byte P = 0;

        /// <summary>
        /// 1 for black and 2 for white.
        /// </summary>
        public byte PlayerId = 0;

        /// <summary>
        /// String Identifier. Always 'D'.
        /// </summary>
        public byte D = 0;
        
        /// <summary>
        /// 1 = Joker, 2 = Blog.
        /// </summary>
        public byte DisplayId = 0;
        
        /// <summary>
        /// Display text with lenght 16.
        /// </summary>
        public String Text;

        /// <summary>
        /// Return a clone of the datagram.
        /// </summary>
        /// <returns>Cloned datagram.</returns>
        override public TSolvatoDatagram Clone()
        {
            TSolvatoDatagramDISP res = new TSolvatoDatagramDISP();
            res.STX = this.STX;
            res.ETX = this.ETX;
            res.P = this.P;
            res.PlayerId = this.PlayerId;
            res.D = this.D;
            res.DisplayId = this.DisplayId;
            // Strings are immutable, so sharing Text between the clone and the original is
            // harmless.
            res.Text = this.Text;
            return (res);
        }

		/// <summary>
        /// Parse Display.
        /// </summary>
		/// <param name="AStr">Datagramm without STX and ETX.</param>
		/// <returns>True in case of success.</returns>
		override public bool Parse(ref string AStr)
		{
            // The reading order follows the format from ToString: STX, 'P', player digit, 'D',
            // display digit, then 16 text characters.
            STX = TSolvatoStringUtils.ReadBinByte(ref AStr);
            P = TSolvatoStringUtils.ReadBinByte(ref AStr);
            byte b = TSolvatoStringUtils.ReadBinByte(ref AStr);
            // Only the character '1' gives 1; any other byte, including '2', becomes 2.
            if (b == '1')
            {
                PlayerId = 1;
            }
            else
            {
                PlayerId = 2;
            }
            D = TSolvatoStringUtils.ReadBinByte(ref AStr);
            b = TSolvatoStringUtils.ReadBinByte(ref AStr);
            if (b == '1')
            {
                DisplayId = 1;
            }
            else
            {
                DisplayId = 2;
            }
            // This throws if fewer than 16 characters remain.
            Text = AStr.Substring(0, 16);
            // This skips the 16 text characters plus one more, which is the byte after the text.
            // Fewer than 17 remaining characters throw.
            AStr = AStr.Substring(17);
            return(true);
		}

        /// <summary>
        /// Return the display datagram.
        /// </summary>
        /// <returns>Display datagram.</returns>
        override public String ToString()
        {
            // {2,16:S} pads Text on the left to 16 characters. Longer text is written in full, so
            // the fixed 16-character read in Parse would split it. Example: "\x02P1D2" + 16 chars
            // + "\x03".
            String res = String.Format("\x02P{0}D{1}{2,16:S}\x03", PlayerId, DisplayId, Text);
            return (res);
        }

    } // class TSolvatoDatagramDISP


} // namespace Ralvoro.Corel
