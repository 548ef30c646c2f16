using System;


namespace Ralvoro.Corel
{
    /// <summary>
    /// Class for sound off datagram.
    /// </summary>
    public class TSolvatoDatagramSoundOff : TSolvatoDatagramSoundOn
    {
        /// <summary>
        /// Return a clone of the datagram.
        /// </summary>
        /// <returns>Cloned datagram.</returns>
        override public TSolvatoDatagram Clone()
        {
            // This is overridden so that a clone keeps the SoundOff type and its '-' output,
            // instead of the SoundOn Clone being used.
            TSolvatoDatagramSoundOff res = new TSolvatoDatagramSoundOff();
            res.STX = this.STX;
            res.ETX = this.ETX;
            res.B = this.B;
            res.PlayerId = this.PlayerId;
            return (res);
        }

        /// <summary>
        /// Return the sound off datagram.
        /// </summary>
        /// <returns>Sound off datagram.</returns>
        override public String ToString()
        {
            // This has the same format as SoundOn except for the final '-', for example
            // "\x02B2-\x03".
            String res = String.Format("\x02{0}{1}-\x03", 'B', PlayerId);
            return (res);
        }

    } // class TSolvatoDatagramSoundOff


} // namespace Ralvoro.Corel
