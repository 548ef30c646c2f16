/*
 * Draws the board state onto the device. The painter base keeps the board. The device painter
 * posts an LED datagram with both players' highlight masks, then sends each player's display text
 * as two DISP datagrams through the COM manager. The rate die, markers and dice produce no device
 * output.
 */
using System;
using System.Threading;
using Ralvoro.Interfaces;
using Ralvoro.Types;
using Ralvoro.Utils;

namespace Ralvoro.Corel
{
    abstract public class TSolvatoPainterBase : ISolvatoPainter
    {
        protected TSolvatoBoard FBoard;

        abstract public void DrawBoard();

        abstract public void DrawRateDie(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner,
            int aRate);

        abstract public void DrawBoard(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner,
            int aRate);

        abstract public void DrawMarkers(TSolvatoMoveMove aMove, RulesType aRules);

        abstract public void DrawDice(byte aDie1, byte aDie2, TSolvatoSide aSide);

        public TSolvatoPainterBase(TSolvatoBoard aBoard)
        {
            FBoard = aBoard;
        }
    }

    public class TSolvatoDevicePainter : TSolvatoPainterBase
    {
        private TSolvatoComManager FDeviceManager;
        private ISolvatoSoundPlayer FSoundPlayer;

        /// <summary>
        /// Splits aText into two parts, passing 16 to BreakString, and sends them as display 1 and
        /// display 2 on the same datagram object, 300 ms apart. The sleep blocks the calling
        /// thread, so one DrawBoard waits at least 600 ms.
        /// </summary>
        private void DeviceTextOut(TSolvatoPlayerColor aPlayerId, String aText, TSolvatoDatagramDISP dispDG)
        {
            dispDG.PlayerId = (byte)aPlayerId;
            String s1;
            String s2;

            TSolvatoStringUtils.BreakString(aText, out s1, out s2, 16);

            dispDG.DisplayId = 1;
            dispDG.Text = s1;
            FDeviceManager.PostDatagram(dispDG);
            Thread.Sleep(300);
            dispDG.DisplayId = 2;
            dispDG.Text = s2;
            FDeviceManager.PostDatagram(dispDG);
        }

        public TSolvatoDevicePainter(TSolvatoBoard aBoard, TSolvatoComManager aDeviceManager,
            ISolvatoSoundPlayer aSoundPlayer)
            : base(aBoard)
        {
            FDeviceManager = aDeviceManager;
            FSoundPlayer = aSoundPlayer;
        }

        public override void DrawBoard()
        {
            TSolvatoDatagramDISP dispDG = new TSolvatoDatagramDISP();
            TSolvatoDatagramLED ledDG = new TSolvatoDatagramLED();

            // Black's mask goes in L1 and white's in L2; the ushort casts keep only the low 16
            // bits.
            ledDG.L1 = (ushort)FBoard.PlayerBlack.HighlightedMask;
            ledDG.L2 = (ushort)FBoard.PlayerWhite.HighlightedMask;

            // Lamps go first, then the white display text and then the black one, each player in
            // its own packet.
            FDeviceManager.PostDatagram(ledDG);

            DeviceTextOut(FBoard.PlayerWhite.PlayerId, FBoard.PlayerWhite.DisplayText, dispDG);
            // Black gets a fresh DISP datagram rather than the one that has just carried white's
            // text.
            DeviceTextOut(FBoard.PlayerBlack.PlayerId, FBoard.PlayerBlack.DisplayText, new TSolvatoDatagramDISP());
        }

        public override void DrawRateDie(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner, int aRate)
        {
        }

        /// <summary>
        /// Draws the board first and then the rate die, which this painter leaves blank.
        /// </summary>
        public override void DrawBoard(TSolvatoPlayerColor anOwner, TSolvatoPlayerColor aLastOwner, int aRate)
        {
            DrawBoard();
            DrawRateDie(anOwner, aLastOwner, aRate);
        }

        public override void DrawMarkers(TSolvatoMoveMove aMove, RulesType aRules)
        {
        }

        public override void DrawDice(byte aDie1, byte aDie2, TSolvatoSide aSide)
        {
        }
    }
}
