/*
 * Holds shared constants: flags, error codes, colour codes, device prompts and the relative file
 * names for stored match data; the indicator count is the one writable value.
 */
using System;

namespace Ralvoro.Corel
{
    public class TSolvatoConst
    {
        public const bool ACTIVE = true;
        public const bool PASSIVE = false;
        public const int ERROR_WRONG_POSITION = 1;
        public const int ERROR_WRONG_MOVE = 2;
        public const int ERROR_WRONG_ACTION = 3;

        /// <summary>
        /// This is a static writable field rather than a const, so IndicatorsHalfCount follows any
        /// change to it at run time.
        /// </summary>
        public static int IndicatorsCount = 13;

        /// <summary>
        /// Recomputed on each read with integer division: 13 gives 13 / 2 + 1 = 7, 12 also gives 7,
        /// and 11 gives 6.
        /// </summary>
        public static int IndicatorsHalfCount
        {
            get
            {
                return IndicatorsCount / 2 + 1;
            }
        }

        public const int bgcUnknown = 0;
        public const int bgcWhite = 2;
        public const int bgcBlack = 1;
        public const int bgcNone = 3;
        public const int bgcError = 4;

        public const String cstrBeaverAccepting = "Accept Beaver?";
        public const String cstrDoubleConfirm = "To Double press OK";
        public const String cstrDoubleAccepting = "Accept Double?";
        public const String cstrTakeConfirm = "To Take press OK?";
        public const String cstrPassConfirm = "To Pass press OK?";
        public const String cstrDice = "Enter Dice";
        public const String cstrRoll = "Press Roll";
        public const String cstrInactive = "Wait for other player move";
        public const String cstrWaitForMoveAccept = "Wait for Your Move Accept";
        /// <summary>
        /// cstrMoveMaking and cstrWrongMove take two String.Format arguments, {0} and {1}; the
        /// other prompts are plain text.
        /// </summary>
        public const String cstrMoveMaking = "({0}:{1})-Make Move and Press Ok";
        public const String cstrMoveAccepting = "Roll Dice";
        public const String cstrMoveAcceptingOk = "Roll Dice or Ok";
        public const String cstrSkipMove = "Skip move";
        public const String cstrPassAccepting = "Accept Resign?";
        public const String cstrPassNormalAccepting = "Normal Resign   1 Point Accept?";
        public const String cstrPassGammonAccepting = "Gammon Resign   2 Points Accept?";
        public const String cstrPassTypeSelect = "Normal - 1 Gammon - 2";
        public const String cstrWaitForPassAccept = "Wait for Your Resign Accept";
        public const String cstrLastMoveAccepting = "Ok - Finish the Game";
        public const String cstrStart = "Press Ok";
        public const String cstrNone = "Match over";
        public const String cstrPlayerNotSelected = "Roll Dice to Select Player";
        public const String cstrLoser = "You Lose the Game";
        public const String cstrWinner = "You are Winner!!!";
        public const String cstrInitBoard = "POS-Other Player OK-Start";
        public const String cstrPause = "Press OK to Continue";
        public const String cstrWrongMove = "({0}:{1})-Wrong Move or Throw";
        public const String cstrWrongPosition = "Wrong Position";
        public const String cstrComPortNotSelected = "COM port not selected";
        public const String cstrWaitMatchBegin = "Wait for match begin";
        public const String cstrMatchActive = "Match is playing";
        public const String cstrMatchFinish = "Match over";

        public const String cstrDatagramFileExt = ".datagrams";
        public const String cstrMatchStoreFileExt = ".match";
        public const String cstrDiceSetFileExt = ".diceset";
        /// <summary>
        /// The prefix uses a backslash and has no root, so every name built below is a
        /// Windows-style path resolved against the current working directory.
        /// </summary>
        public const String cstrActiveMatchesDir = "active.matches\\";
        public const String cstrMatchListFileName = "matches.list";

        /// <summary>
        /// Each helper joins the directory, the match GUID string and an extension without checks,
        /// so GetDiceFileName("m1") gives active.matches\m1.diceset.
        /// </summary>
        public static String GetDiceFileName(String AMatchGUIDStr)
        {
            return cstrActiveMatchesDir + AMatchGUIDStr + cstrDiceSetFileExt;
        }

        public static String GetMatchFileName(String AMatchGUIDStr)
        {
            return cstrActiveMatchesDir + AMatchGUIDStr + cstrMatchStoreFileExt;
        }

        public static String GetDatagramFileName(String AMatchGUIDStr)
        {
            return cstrActiveMatchesDir + AMatchGUIDStr + cstrDatagramFileExt;
        }

        /// <summary>
        /// Joins the directory and the list file name into active.matches\matches.list.
        /// </summary>
        public static String GetActiveMatchesFileName()
        {
            return cstrActiveMatchesDir + cstrMatchListFileName;
        }

    }
}
