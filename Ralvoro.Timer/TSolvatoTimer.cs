/*
 * Runs a two-player game clock that ticks once per second on a thread-pool timer. Each tick first
 * spends the active player's per-move allowance and only then takes seconds off that player's
 * match clock. Events report each tick, the end of a move allowance and a match clock reaching
 * zero, after which the timer stops itself. MatchTime must be set before play, because ticks are
 * ignored while the match length is zero. Switch chooses the side to move and restarts ticking,
 * and the full clock state can be saved to and restored from a binary stream in a fixed field
 * order.
 */
using System;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Timer
{
    public delegate void TSolvatoTimerEvent(TSolvatoPlayerColor anActivePlayer);

    public class TSolvatoTimer : ISolvatoSerializableObject
    {
        private System.Threading.Timer FTimer;
        private TSolvatoPlayerColor FActivePlayer;
        private int FMatchSeconds;
        private int FMoveSeconds;
        private int FWhiteSecondsLeft;
        private int FBlackSecondsLeft;
        private int FWhiteMoveSeconds;
        private int FBlackMoveSeconds;
        private event TSolvatoTimerEvent FOnTimer;
        private event TSolvatoTimerEvent FOnTimeIsUp;
        private event TSolvatoTimerEvent FOnMatchTimerStarted;

        /// <summary>
        /// Runs on a thread-pool thread, so handlers of all three events run there too. Example
        /// with MoveTime 5: ticks one to five use up the move allowance, and the fifth fires
        /// OnMatchTimerStarted; the sixth tick takes one second off the match clock.
        /// </summary>
        private void DoOnTimer(Object stateInfo)
        {
            // A zero match length means MatchTime was never set, so the tick changes nothing.
            if (FMatchSeconds == 0) return;

            // NoColor matches neither case, so such a tick only reaches the stop check below.
            switch (FActivePlayer)
            {
                case TSolvatoPlayerColor.Black:
                    if (FBlackMoveSeconds <= 0) FBlackSecondsLeft--;
                    else
                    {
                        FBlackMoveSeconds--;
                        if (FBlackMoveSeconds <= 0)
                        {
                            FOnMatchTimerStarted?.Invoke(TSolvatoPlayerColor.Black);
                        };
                    };
                    FOnTimer?.Invoke(TSolvatoPlayerColor.Black);
                    // This fires after OnTimer for the same tick, so handlers have already seen
                    // the final count.
                    if (FBlackSecondsLeft <= 0) FOnTimeIsUp?.Invoke(TSolvatoPlayerColor.Black);
                    break;
                case TSolvatoPlayerColor.White:
                    if (FWhiteMoveSeconds <= 0) FWhiteSecondsLeft--;
                    else
                    {
                        FWhiteMoveSeconds--;
                        if (FWhiteMoveSeconds <= 0)
                            FOnMatchTimerStarted?.Invoke(TSolvatoPlayerColor.White);
                    };
                    FOnTimer?.Invoke(TSolvatoPlayerColor.White);
                    if (FWhiteSecondsLeft <= 0) FOnTimeIsUp?.Invoke(TSolvatoPlayerColor.White);
                    break;
            };
            // The product is zero when either clock has reached zero, which halts ticking and
            // clears the active player.
            if (FWhiteSecondsLeft * FBlackSecondsLeft == 0) this.Stop();
        }

        public TSolvatoTimer()
        {
            TimerCallback lTimerCallBack = new System.Threading.TimerCallback(this.DoOnTimer);
            // A due time of Infinite creates the timer dormant; nothing ticks until Continue or
            // Switch is called.
            FTimer = new System.Threading.Timer(lTimerCallBack, null, Timeout.Infinite, 1000); //every second
        }

        public Int32 MatchTime
        {
            
            get { return FMatchSeconds / 60; }
            set
            {
                // Minutes are stored as seconds, so a value of 10 puts 600 seconds on each clock.
                // Setting this also clears the active player, which starts a fresh match.
                FMatchSeconds = value * 60;
                FWhiteSecondsLeft = FMatchSeconds;
                FBlackSecondsLeft = FMatchSeconds;
                FActivePlayer = TSolvatoPlayerColor.NoColor;
            }
        }
        public Int32 MoveTime
        {
            get { return FMoveSeconds; }
            set
            {
                FMoveSeconds = value;
                FWhiteMoveSeconds = FMoveSeconds;
                FBlackMoveSeconds = FMoveSeconds;
            }
        }
        /// <summary>
        /// Any colour other than Black or White returns the full match length.
        /// </summary>
        Int32 SecondsLeft(TSolvatoPlayerColor aPlayer)
        {
            switch (aPlayer)
            {
                case TSolvatoPlayerColor.Black: return FBlackSecondsLeft;
                case TSolvatoPlayerColor.White: return FWhiteSecondsLeft;
                default: return FMatchSeconds;
            }
        }
        Int32 MoveSecondsLeft(TSolvatoPlayerColor aPlayer)
        {
            switch (aPlayer)
            {
                case TSolvatoPlayerColor.Black: return FBlackMoveSeconds;
                case TSolvatoPlayerColor.White: return FWhiteMoveSeconds;
                default: return FMoveSeconds;
            }
        }
        /// <summary>
        /// Example: 3725 seconds splits into 1 hour, 2 minutes and 5 seconds and gives "1:02:05".
        /// 125 seconds gives "02:05", because the hours part is left out when it is zero.
        /// </summary>
        public String TimeLeft(TSolvatoPlayerColor aPlayer)
        {
            Int32 lTotalTime = SecondsLeft(aPlayer);
            Int32 lHours = lTotalTime / 3600;
            Int32 lMinutes = (lTotalTime % 3600) / 60;
            Int32 lSeconds = lTotalTime % 60;
            String lResult = "";
            if (lHours != 0) lResult = String.Format("{0}:", lHours);
            lResult = String.Format("{0}{1:D2}:{2:D2}", lResult, lMinutes, lSeconds);
            return lResult;
        }
        public String MoveTimeLeft(TSolvatoPlayerColor aPlayer)
        {
            // The D2 format pads to at least two digits, so 7 becomes "07".
            return String.Format("{0:D2}", MoveSecondsLeft(aPlayer));
        }
        public void Continue()
        {
            FTimer.Change(1000, 1000); //The timer callback method is called after the given milliseconds
        }
        public void Stop()
        {
            FTimer.Change(Timeout.Infinite, Timeout.Infinite); //The timer callback method is no longer called
            // Unlike Pause, this clears the active player. A later Switch() with no argument then
            // does nothing, and Switch(colour) counts as a change and refills the move allowances.
            FActivePlayer = TSolvatoPlayerColor.NoColor;
        }
        public void Pause()
        {
            FTimer.Change(Timeout.Infinite, Timeout.Infinite); //The timer callback method is no longer called
        }
        public void Switch()
        {
            // With no active player, neither case matches and the timer is not resumed.
            switch (FActivePlayer)
            {
                case TSolvatoPlayerColor.Black:
                    this.Switch(TSolvatoPlayerColor.White);
                    break;
                case TSolvatoPlayerColor.White:
                    this.Switch(TSolvatoPlayerColor.Black);
                    break;
            }
        }
        public void Switch(TSolvatoPlayerColor anActivePlayer)
        {
            // Switching to the side already active keeps its remaining move allowance and only
            // resumes ticking, for example after Pause.
            if (FActivePlayer != anActivePlayer)
            {
                FActivePlayer = anActivePlayer;
                FWhiteMoveSeconds = FMoveSeconds;
                FBlackMoveSeconds = FMoveSeconds;
            }
            this.Continue();
        }

        //Events interfaces
        public event TSolvatoTimerEvent OnTimer
        {
            // Synchronized locks on the instance, so subscriptions made from different threads do
            // not overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { FOnTimer += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { FOnTimer -= value; }
        }
        public event TSolvatoTimerEvent OnTimeIsUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { FOnTimeIsUp += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { FOnTimeIsUp -= value; }
        }
        public event TSolvatoTimerEvent OnMatchTimerStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { FOnMatchTimerStarted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { FOnMatchTimerStarted -= value; }
        }
        

        // ISolvatoSerializableObject implementation

        public void Serialize(BinaryWriter writer)
        {
            // The player colour is written as a single byte, and the six counters follow as Int32
            // values.
            writer.Write(Convert.ToByte(FActivePlayer));
            writer.Write(FMatchSeconds);
            writer.Write(FMoveSeconds);
            writer.Write(FWhiteSecondsLeft);
            writer.Write(FBlackSecondsLeft);
            writer.Write(FWhiteMoveSeconds);
            writer.Write(FBlackMoveSeconds);
        }

        //These values must be read in the same order as they are written
        public void Deserialize(BinaryReader reader)
        {
            // Restoring the state does not start the timer; call Continue or Switch to resume
            // ticking.
            Byte lActivePlayer = reader.ReadByte();
            FActivePlayer = (TSolvatoPlayerColor)lActivePlayer;
            FMatchSeconds = reader.ReadInt32();
            FMoveSeconds = reader.ReadInt32();
            FWhiteSecondsLeft = reader.ReadInt32();
            FBlackSecondsLeft = reader.ReadInt32();
            FWhiteMoveSeconds = reader.ReadInt32();
            FBlackMoveSeconds = reader.ReadInt32();
        }
    }
}
