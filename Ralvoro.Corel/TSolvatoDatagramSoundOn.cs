using System;


namespace Ralvoro.Corel
{
    /// <summary>
    /// Class for sound on datagram.
    /// </summary>
    public class TSolvatoDatagramSoundOn : TSolvatoDatagram
    {

        /// <summary>
        /// Audio id.
        /// </summary>
        public byte B = 0;

        /// <summary>
        /// Player Id.
        /// </summary>
        public byte PlayerId = 0;

        /// <summary>
        /// Return a clone of the datagram.
        /// </summary>
        /// <returns>Cloned datagram.</returns>
        override public TSolvatoDatagram Clone()
        {
            TSolvatoDatagramSoundOn res = new TSolvatoDatagramSoundOn();
            res.STX = this.STX;
            res.ETX = this.ETX;
            res.B = this.B;
            res.PlayerId = this.PlayerId;
            return (res);
        }

        /// <summary>
        /// Parse.
        /// </summary>
        /// <param name="AStr">Datagramm without STX and ETX.</param>
        /// <returns>False, not impleneted.</returns>
        override public bool Parse(ref string AStr)
        {
            // Nothing is consumed from AStr and false is always returned, so this type cannot be
            // read back from text.
            return (false);
        }

        /// <summary>
        /// Return the sound on datagram.
        /// </summary>
        /// <returns>Sound on datagram.</returns>
        override public String ToString()
        {
            // The output is 'B', the PlayerId as a decimal number and '+', for example
            // "\x02B1+\x03" for PlayerId 1. Field B is not part of the output.
            String res = String.Format("\x02{0}{1}+\x03", 'B', PlayerId);
            return (res);
        }

    } // class TSolvatoDatagramSoundOn


} // namespace Ralvoro.Corel
