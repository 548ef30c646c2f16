/*
 * Play either beeps the PC or posts a SoundOn and a SoundOff datagram for the player, 200 ms
 * apart, through the com manager given by SetComManager; beyond checking for None, the sound's
 * value plays no part.
 */
using System;
using System.Threading;
using Ralvoro.Corel;
using Ralvoro.Types;

namespace Ralvoro
{
    /// <summary>
    /// Beeps the given player's board through the com manager when UseBeeper is on, and the PC
    /// otherwise. TSolvatoSound.None plays nothing.
    /// </summary>
    public class TSolvatoSoundPlayer : ISolvatoSoundPlayer
    {
        private TSolvatoComManager FComManager;

        public bool UseBeeper { get; set; } = true;

        private const int Duration = 200;

        public void SetComManager(TSolvatoComManager aComManager)
        {
            FComManager = aComManager;
        }

        public void Play(TSolvatoSound aSound, TSolvatoPlayerColor aPlayer)
        {
            if (aSound == TSolvatoSound.None) return;
            // Without a com manager the PC beeps even when UseBeeper is on.
            if (!UseBeeper || FComManager == null)
            {
                Console.Beep();
                return;
            }
            TSolvatoDatagramSoundOn dgSoundOn = new TSolvatoDatagramSoundOn();
            dgSoundOn.PlayerId = (byte)aPlayer;
            TSolvatoDatagramSoundOff dgSoundOff = new TSolvatoDatagramSoundOff();
            dgSoundOff.PlayerId = dgSoundOn.PlayerId;
            FComManager.PostDatagram(dgSoundOn);
            // Blocks the calling thread for Duration ms between the two datagrams.
            Thread.Sleep(Duration);
            FComManager.PostDatagram(dgSoundOff);
        }
    }
}
