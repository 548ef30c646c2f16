/*
 * Holds the latest input state reported by a device in a shared singleton and turns high-level
 * requests into outgoing datagrams. Incoming datagrams arrive through DoOnRecieveDatagram, where a
 * TSolvatoDatagramPM fills the 13-column grid and the two player button masks before
 * OnDatagramRecieved fires. LED, text and sound requests build datagrams and pass them to
 * OnDatagramSend, doing nothing if no handler is attached. TextOut and PlaySound block the calling
 * thread between their sends.
 */
using Ralvoro.Corel;
using System.IO.Ports;
using System.Threading;

namespace Ralvoro.ComPort
{
    public class TSolvatoComPort
    {
        public static TSolvatoComPort StaticComPort = new TSolvatoComPort();

        /// <summary>
        /// One int per column, where bit n set means row n is pressed, as read by Pos.
        /// </summary>
        private int[] F = new int[13];
        private TSolvatoDatagram FLastDatagram;
        private TSolvatoButtonsSet FPlayer1 = new TSolvatoButtonsSet();
        private TSolvatoButtonsSet FPlayer2 = new TSolvatoButtonsSet();

        public void DoOnRecieveDatagram(TSolvatoDatagram dg)
        {
            // Stored for every datagram type, but only TSolvatoDatagramPM updates the grid and
            // buttons.
            FLastDatagram = dg;
            if (dg is TSolvatoDatagramPM)
            {
                TSolvatoDatagramPM dgp = dg as TSolvatoDatagramPM;
                // dgp.F must hold at most 13 entries, or indexing F throws.
                for (int i = 0; i < dgp.F.Length; i++)
                    F[i] = dgp.F[i];
                FPlayer1.Mask = dgp.T1;
                FPlayer2.Mask = dgp.T2;
                // Raised only after the grid and masks are updated, so handlers read the new
                // state.
                if (OnDatagramRecieved != null)
                    OnDatagramRecieved();
            }
        }

        public TSolvatoDatagram LastRecievedDatagram { get { return FLastDatagram; } }

        public event TSolvatoEvent OnDatagramRecieved;

        public event TSolvatoDatagramEvent OnDatagramSend;

        public void SwitchOnButton(ushort aPlayer1, ushort aPlayer2)
        {
            if (OnDatagramSend != null)
            {
                TSolvatoDatagramLED dg = new TSolvatoDatagramLED();
                dg.L1 = aPlayer1;
                dg.L2 = aPlayer2;
                OnDatagramSend(dg);
            }
        }
        /// <summary>
        /// Write to 2 indicator's rows out.
        /// </summary>
        public void TextOut(byte aPlayerId, string Text1, string Text2)
        {
            if (OnDatagramSend != null)
            {
                TSolvatoDatagramDISP dg = new TSolvatoDatagramDISP();
                dg.PlayerId = aPlayerId;
                dg.DisplayId = 1;
                dg.Text = Text1;
                OnDatagramSend(dg);
                // Waits 300 ms, then changes the same dg object and resends it for row 2.
                Thread.Sleep(300);
                dg.DisplayId = 2;
                dg.Text = Text2;
                OnDatagramSend(dg);
            }
        }

        public void PlaySound(byte aPlayerId, ushort anInterval)
        {
            if (OnDatagramSend != null)
            {
                TSolvatoDatagramSoundOn dg = new TSolvatoDatagramSoundOn();
                dg.PlayerId = aPlayerId;
                OnDatagramSend(dg);
                // Blocks for anInterval milliseconds, so the sound lasts about as long as this
                // call.
                Thread.Sleep(anInterval);
                dg = new TSolvatoDatagramSoundOff();
                dg.PlayerId = aPlayerId;
                OnDatagramSend(dg);
            }
        }
        /// <summary>
        /// Determins if pos (aCol, aRow) is pressed
        /// </summary>
        public bool Pos(int aCol, int aRow)
        {
            if (aCol >= 13 || aRow > 10 || aRow < 0 || aCol < 0) return false;
            // For example, aCol 2 and aRow 3 tests mask 8 in F[2]; rows 0 to 10 are accepted.
            return (F[aCol] & (1 << aRow)) != 0; 
        }

        public TSolvatoButtonsSet Player1 { get { return FPlayer1; } }

        public TSolvatoButtonsSet Player2 { get { return FPlayer2; } }
    }
}
