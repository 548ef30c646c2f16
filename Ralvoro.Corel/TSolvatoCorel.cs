/*
 * Connects a serial game board to match play. The com manager delivers datagrams. PM datagrams get
 * the current dice from the match, are logged and are handed to the datagram handler, which drives
 * the board automat. Afterwards the window, sounds, device painter and optional AutoSave stream
 * are brought up to date. The match and timer raise events back into private handlers, which
 * adjust the rate caps, feed the net translator upload, write result files and notify subscribers.
 * The constructor must create the state list, automat, match and timer before
 * InitializeNonSerializable, which needs the automat's board. Serialize and Deserialize share one
 * fixed field order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ralvoro.Utils;
using Ralvoro.Interfaces;
using Ralvoro.DiceSet;
using Ralvoro.Types;
using Ralvoro.Timer;
using Ralvoro.Inet;
using Ralvoro.MatchResults;

namespace Ralvoro.Corel
{
    /// <summary>
    /// Coordinates the serial board connection, the board automat, the match, the clock, sounds,
    /// the main window and the optional net upload. Fields marked NonSerialized are rebuilt by
    /// InitializeNonSerializable, not read from the SOLVATO stream.
    /// </summary>
    public class TSolvatoCorel: ISolvatoSerializableObject, ISolvatoContainsNonSerializableObjects
    {
        /// <summary>
        /// Called by RestoreMatch after a successful load; it returns true and changes no state.
        /// </summary>
        private bool RestoreGame() 
        {
            return true;
        }

        /// <summary>
        /// Owns the serial link. Its receive and post events are wired to DoOnRecieveDatagram and
        /// DoOnPostDatagram, and InitializeNonSerializable replaces it with a new manager each time
        /// it runs.
        /// </summary>
        [NonSerialized]
        private TSolvatoComManager  FDeviceManager;
        /// <summary>
        /// Draws FBoardAutomat.Board on the device through FDeviceManager. It keeps the board and
        /// sound player that were current when InitializeNonSerializable built it.
        /// </summary>
        [NonSerialized]
        private TSolvatoDevicePainter FBoardDevicePainter;
        /// <summary>
        /// Optional UI; set it through the MainWindow property so its datagram subscriptions are
        /// added or cleared with it.
        /// </summary>
        [NonSerialized]
        private ISolvatoMainForm FMainWindow;
        /// <summary>
        /// Applies PM datagrams to FBoardAutomat; while it is null, DoOnRecieveDatagram skips all
        /// game processing.
        /// </summary>
        [NonSerialized]
        private TSolvatoDatagramHandler FDatagramHandler;
        /// <summary>
        /// When true, every processed PM datagram rewrites IncomleteFilename; a new instance starts
        /// with false.
        /// </summary>
        [NonSerialized]
        private bool FAutoSave;
        /// <summary>
        /// Receives FDeviceManager whenever either is assigned, so sounds go out through the
        /// current connection.
        /// </summary>
        [NonSerialized]
        private ISolvatoSoundPlayer FSoundPlayer;

        private TSolvatoBoardAutomat FBoardAutomat;
        private TSolvatoStateList FStateList;
        /// <summary>
        /// Relative path used by AutoSave and the parameterless CanDeserialize, resolved against
        /// the current directory.
        /// </summary>
        public string IncomleteFilename = "corel.stream";
        public string CompleteDirectory = "";
        private TSolvatoDatagramList FDatagramList;
        /// <summary>
        /// Stored in the stream so Deserialize can point the device manager at the match's port.
        /// The constructor argument is kept here, but FDeviceManager only gets a port from
        /// StartListenCom or Deserialize.
        /// </summary>
        private string FComPortName;
        private TSolvatoMatch FMatch;
        private TSolvatoTimer FTimer;
        /// <summary>
        /// Null until SetNetTranslator is called; every upload step is skipped while it is null.
        /// </summary>
        private NetTranslator FNetTranslator;

        /// <summary>
        /// Backing delegates for the public events; each is invoked only after a null check.
        /// </summary>
        private TSolvatoCorelEvent FOnCorelEvent;
        private TSolvatoEvent FOnCorelStateChange;        
        private TSolvatoDatagramEvent FOnDatagramRecieve;
        private TSolvatoDatagramEvent FOnDatagramPost;

        /// <summary>
        /// Set by DoOnGameMoveCancel so that the next DoOnGameMoveAdd or DoOnGameEnd skips its move
        /// upload. Only DoOnGameMoveAdd clears it again.
        /// </summary>
        private bool ignore_last_move_add;

        /// <summary>
        /// Only TSolvatoDatagramPM datagrams drive the game. Every datagram, PM or not, is still passed
        /// to OnDatagramRecieve subscribers at the end.
        /// </summary>
        private void DoOnRecieveDatagram(TSolvatoDatagram dg)
        {
            // Non-PM datagrams skip this block and go straight to the subscribers below.
            if (FDatagramHandler != null && dg is TSolvatoDatagramPM) 
            {
                TSolvatoDatagramPM aPM = dg as TSolvatoDatagramPM;
                // The die combination is overwritten before logging, so the stored datagram
                // carries the dice from the match's set. A match without a set gets 0.
                if (FMatch.MatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.dsUseNoDice)
                {
                    aPM.DieCombination = 0;
                }
                else 
                {
                    aPM.DieCombination = (ushort)FMatch.GetCurrentDiceFromSet();
                }
                // Logged before the handler runs, so the list keeps the datagram even if handling
                // throws.
                FDatagramList.AddDatagram(aPM);
                FDatagramHandler.OnRecieveDatagramHandler(aPM);
                if (FMainWindow != null) 
                {
                    // The window's display board is synced with the automat board only when Equal
                    // reports a difference.
                    if (! FBoardAutomat.Board.Equal(FMainWindow.DisplayBoard))
                    {
                        FBoardAutomat.Board.Clone(FMainWindow.DisplayBoard);
                    }
                }
                // If there is a sound and still available - play it
                if (FSoundPlayer != null) 
                {
                    FSoundPlayer.Play(FBoardAutomat.Board.CurrentSound, FBoardAutomat.Board.ActivePlayerId);
                }
                // Redrawn after the handler, so the device shows the board as it stands after the
                // move.
                FBoardDevicePainter.DrawBoard();
                if (FAutoSave) 
                {
                    // The whole stream is rewritten after every processed datagram, so the saved
                    // state matches the last move handled.
                    Serialize(IncomleteFilename);
                }

                // When the match is over, the port is closed and the timer paused, so the board
                // stops feeding this instance.
                if (FMatch != null && FMatch.IsMatchOver) 
                {
                    StopListenCom();
                }
            }
            // Subscribers, the main window among them, get every datagram after the game state has
            // been updated.
            if (FOnDatagramRecieve != null) 
            {
                FOnDatagramRecieve(dg);
            }
        }

        /// <summary>
        /// Relays datagrams the com manager sends. MainWindow subscribes the same receive handler
        /// here as for incoming datagrams, so the window sees both directions.
        /// </summary>
        private void DoOnPostDatagram(TSolvatoDatagram dg)
        {            
            if (FOnDatagramPost != null) 
            {
                FOnDatagramPost(dg);
            }

        }

        /// <summary>
        /// Runs on the match's OnGameBegin. It sets each side's rate cap, notifies the window,
        /// uploads the opening position as move 0, then raises the corel event and the state
        /// change.
        /// </summary>
        private void DoOnGameBegin()
        {
            // Set MaxRate 
            if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.mtNPoints) 
            {
                // In an N-point match each side's cap depends on the points it still needs. For
                // example, WinCondition 7 with Black at 4 passes 3 to MaxRateLevel for Black.
                byte aWinCondition = Match.MatchParameters.WinCondition;
                
                BoardAutomat.Board.RateDie.MaxRateForBlack = TSolvatoUtils.MaxRateLevel(aWinCondition - Match.MatchParameters.Black.Points);
                BoardAutomat.Board.RateDie.MaxRateForWhite = TSolvatoUtils.MaxRateLevel(aWinCondition - Match.MatchParameters.White.Points);                
            }
            else 
            {
                // All other match types use a fixed cap of 64 for both sides.
                BoardAutomat.Board.RateDie.MaxRateForBlack = 64;
                BoardAutomat.Board.RateDie.MaxRateForWhite = 64;
            }

            if (FMainWindow != null) 
            {
                FMainWindow.DoOnGameBegin();
            }
            if (FNetTranslator != null)
            {
                // The move-0 string is chosen by the game's Crawford flag; TranslateCurrentMatch
                // sends the same pair when it replays a match.
                if (FMatch.CurrentGame.IsCrawford)
                {
                    FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch.CurrentGame.GameNo, 0, new string[] { ";set[0B0000e0c000Ee000C0E0000b00]" });
                }
                else
                {
                    FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch.CurrentGame.GameNo, 0, new string[] { ";set[0B0000e0c000Ee000C0E0000b01]" });
                }
            }
            if (FOnCorelEvent != null) 
            {
                FOnCorelEvent(this, TSolvatoCorelEventType.ceGameBegin);
            }
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }
        }

        /// <summary>
        /// Uploads the move before the newest one. With MoveCount 5, index 3 is sent as move number
        /// 4, and the newest move waits for a later add or for game end.
        /// </summary>
        private void DoOnGameMoveAdd()
        {
            if (FMainWindow != null) 
            {
                FMainWindow.DoOnGameMoveAdd();
            }

            if (FNetTranslator != null && FMatch != null && FMatch.CurrentGame != null)
            {
                int aGameNo = FMatch.CurrentGame.GameNo;
                int aMovesCnt = FMatch.CurrentGame.MoveCount - 2;
                // With fewer than two moves the index is negative and nothing is sent. The cancel
                // flag is cleared either way.
                if (aMovesCnt >= 0 && ! ignore_last_move_add)
                {
                    FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, aGameNo, aMovesCnt + 1, FMatch.CurrentGame[aMovesCnt].ToSgfString(), FMatch.CurrentGame[aMovesCnt].ToString());
                }
                ignore_last_move_add = false;
            }
        }

        /// <summary>
        /// Only sets the skip flag and notifies the window; nothing already sent to the net
        /// translator is withdrawn.
        /// </summary>
        private void DoOnGameMoveCancel()
        {
            ignore_last_move_add = true;
            if (FMainWindow != null) 
            {
                FMainWindow.DoOnGameMoveCancel();
            }
        }

        /// <summary>
        /// Runs on the match's OnGameEnd. It stops the clock, updates the in-game rate flag,
        /// uploads the last move, the score and the match files, closes the game in the datagram
        /// list, raises events and finally writes the result files.
        /// </summary>
        private void DoOnGameEnd()
        {
            FTimer.Stop();
            // Check if crawford is over
            if (FMatch.MatchParameters.UseCrawfordRule && FMatch.GameCount != 0) 
            {
                // RateInTheGame becomes false exactly when the last game's winner holds
                // WinCondition - 1 points. For example, WinCondition 5 with Black the winner at 4
                // gives false, and at 3 gives true.
                switch (FMatch[FMatch.GameCount-1].GameResult.Winner) 
                {
                    case TSolvatoPlayerColor.pcBlack:
                        FBoardAutomat.Board.RateDie.RateInTheGame = FMatch.MatchParameters.Black.Points != FMatch.MatchParameters.WinCondition -1;
                        break;
                    case TSolvatoPlayerColor.pcWhite:
                        FBoardAutomat.Board.RateDie.RateInTheGame = FMatch.MatchParameters.White.Points != FMatch.MatchParameters.WinCondition -1;
                        break;
                    // A game without a black or white winner leaves the flag unchanged.
                    default:
                        break;
                }
            }

            if (FMainWindow != null) 
            {
                FMainWindow.DoOnGameEnd();
            }

            if (FNetTranslator != null)
            {
                int aMovesCnt = FMatch.CurrentGame.MoveCount - 2;
                // Same index rule as DoOnGameMoveAdd. Here the cancel flag is only read, not
                // cleared.
                if (aMovesCnt >= 0 && ! ignore_last_move_add)
                {
                    FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch.CurrentGame.GameNo, aMovesCnt + 1, FMatch.CurrentGame[aMovesCnt].ToSgfString(), FMatch.CurrentGame[aMovesCnt].ToString());
                }
                TSolvatoGame aGame = FMatch.CurrentGame;

                // The score line goes out as move number MoveCount (aMovesCnt + 2), right after
                // the last uploaded move. N-point matches report the raw points; other types
                // replace them with VP from a summary over the whole protocol.
                int aVPW = FMatch.MatchParameters.White.Points;
                int aVPB = FMatch.MatchParameters.Black.Points;

                if (FMatch.MatchParameters.MatchType != TSolvatoMatchWinType.mtNPoints) 
                {                
                    TSolvatoMatchResults aMatchSummary = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.mrtCustom, FMatch.MatchParameters.WinCondition, FMatch.MatchProtokol());
                
                    aVPW = aMatchSummary.White.VP;
                    aVPB = aMatchSummary.Black.VP;
                }

                // Add current match summary
                FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch.CurrentGame.GameNo, aMovesCnt + 2, new string[] { string.Format(";info[PW:{0},PB:{1}]", aVPW, aVPB) });

                // Upload sgf and jf file to the server
                FNetTranslator.AddMatchFile(FMatch.MatchParameters.MatchGuid, "SGF", FMatch.GetSgfString());
                FNetTranslator.AddMatchFile(FMatch.MatchParameters.MatchGuid, "MAT", FMatch.GetJellyFishString());
            }

            // The datagram list closes the game before subscribers are told about it.
            FDatagramList.EndGame();
            if (FOnCorelEvent != null) 
            {
                FOnCorelEvent(this, TSolvatoCorelEventType.ceGameEnd);
            }
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }
            // The result files are rewritten after every game end, not only at match end.
            SaveMatchResults();
        }

        /// <summary>
        /// Runs on the match's OnMatchBegin; it only forwards to the window and the subscribers.
        /// </summary>
        private void DoOnMatchBegin()
        {
            if (FMainWindow != null) 
            {
                FMainWindow.DoOnMatchBegin();
            }
            if (FOnCorelEvent != null) 
            {
                FOnCorelEvent(this, TSolvatoCorelEventType.ceMatchBegin);
            }
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }
        }

        private void DoOnMatchEnd()
        {
            FTimer.Stop();
            if (FMainWindow != null) 
            {
                FMainWindow.DoOnMatchEnd();
            }

            if (FNetTranslator != null)
            {
                // The finish marker is numbered MoveCount + 1, one past the score line that
                // DoOnGameEnd numbered from the same MoveCount.
                int aMovesCnt = FMatch.CurrentGame.MoveCount - 2;
                FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch.CurrentGame.GameNo, aMovesCnt + 3, new string[] { ";finish[]" });            
            }

            if (FOnCorelEvent != null) 
            {
                FOnCorelEvent(this, TSolvatoCorelEventType.ceMatchEnd);
            }
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }
        }

        /// <summary>
        /// Writes the match as SGF, SOLVATO and JellyFish files, named after the match SgfFilename. An
        /// empty CompleteDirectory means the current directory.
        /// </summary>
        public void SaveMatchResults()
        {
            string aMatchResultDir = this.CompleteDirectory;

            // Directory.CreateDirectory also creates any missing parent folders.
            if (! string.IsNullOrEmpty(aMatchResultDir) && ! Directory.Exists(aMatchResultDir))
            {
                Directory.CreateDirectory(aMatchResultDir);
            }
            SaveMatch(Path.Combine(CompleteDirectory, this.FMatch.SgfFilename + ".sgf"), FileFormat.ffSgfFormat);
            // The .solvato file holds the whole corel state via Serialize, not just the match.
            SaveMatch(Path.Combine(CompleteDirectory, this.FMatch.SgfFilename + ".solvato"), FileFormat.ffSolvatoFormat);
            SaveMatch(Path.Combine(CompleteDirectory, this.FMatch.SgfFilename + ".mat"), FileFormat.ffJellyFish); 
        }

        /// <summary>
        /// Refreshes the clocks only when the match reports a main window; the player argument is
        /// ignored.
        /// </summary>
        private void DoOnTimer(TSolvatoPlayerColor anActivePlayer)
        {
            if (FMainWindow != null && FMatch.HasMainWindow)
            {
                FMainWindow.UpdateTimers();
            }
        }

        /// <summary>
        /// The player whose time ran out loses. The opponent is passed to the automat, then games
        /// are started and ended in the opponent's favour until the match is over.
        /// </summary>
        private void DoOnTimeIsUp(TSolvatoPlayerColor anActivePlayer)
        {
            TSolvatoPlayerColor aPlayer = TSolvatoPlayerColor.pcNone;

            switch (anActivePlayer)
            {
                case TSolvatoPlayerColor.pcBlack:
                    aPlayer = TSolvatoPlayerColor.pcWhite;
                    break;
                case TSolvatoPlayerColor.pcWhite:
                    aPlayer = TSolvatoPlayerColor.pcBlack;
                    break;
                default:
                    aPlayer = TSolvatoPlayerColor.pcNone;
                    break;
            }

            // pcNone or any other value leaves the match untouched.
            if (aPlayer != TSolvatoPlayerColor.pcNone)
            {            
                FBoardAutomat.TimeIsUp(aPlayer);            
                // Finish the game and match
                while (!FMatch.IsMatchOver)
                {
                    // Each pass adds one game won by aPlayer through gwtRes; the loop stops once
                    // IsMatchOver turns true.
                    FMatch.GameStart("");
                    FMatch.GameEnd(aPlayer, 1, 15, true, TSolvatoGameWinType.gwtRes);
                }
            }
        }

        /// <summary>
        /// Sends device messages one after another on the thread that raised the timer event: a
        /// text on display 1, a 500 ms sound pulse on the other board, then the remaining time on
        /// display 2.
        /// </summary>
        private void DoOnMatchTimerStarted(TSolvatoPlayerColor anActivePlayer)
        {
            // Write "Timer started" in active player's display
            TSolvatoDatagramDISP dgDisp = new TSolvatoDatagramDISP();
            // The active colour is cast straight to a byte here, while the sound target below maps
            // white to 1 and anything else to 2.
            dgDisp.PlayerId = (byte)anActivePlayer;
            dgDisp.DisplayId = 1;
            dgDisp.Text = String.Format("Timer started");
            FDeviceManager.PostDatagram(dgDisp);

            // This and the later 500 ms sleep block the calling thread for 800 ms in total.
            System.Threading.Thread.Sleep(300);

            // Play sound in the other player's board
            TSolvatoDatagramSoundOn dgSoundOn = new TSolvatoDatagramSoundOn();
            dgSoundOn.PlayerId = (anActivePlayer == TSolvatoPlayerColor.pcWhite) ? (byte)1 : (byte)2;
            TSolvatoDatagramSoundOff dgSoundOff = new TSolvatoDatagramSoundOff();
            dgSoundOff.PlayerId = dgSoundOn.PlayerId;
            FDeviceManager.PostDatagram(dgSoundOn);
            System.Threading.Thread.Sleep(500);
            FDeviceManager.PostDatagram(dgSoundOff);

            // Write remaining time in active player's display
            dgDisp.DisplayId = 2;
            // The same display datagram object is changed to DisplayId 2 and posted a second time.
            dgDisp.Text = String.Format("Left {0}", FTimer.TimeLeft(anActivePlayer));
            FDeviceManager.PostDatagram(dgDisp);
        }

        /// <summary>
        /// Order matters here. The automat needs the state list, the match is attached to the
        /// automat and the timer, and InitializeNonSerializable runs only once FBoardAutomat
        /// exists, because the painter and the handler use it. The match events are hooked last.
        /// </summary>
        public TSolvatoCorel(string aParam)
        {
            FStateList = new TSolvatoStateList();
            FComPortName = aParam;

            FBoardAutomat = new TSolvatoBoardAutomat(FStateList);
            FMatch = new TSolvatoMatch();

            FDatagramList = new TSolvatoDatagramList();

            FBoardAutomat.Match = FMatch;
            FMatch.DiceSetManager = null;

            FTimer = new TSolvatoTimer();
            FTimer.OnTimer += new TSolvatoTimerEvent(DoOnTimer);
            FTimer.OnTimeIsUp += new TSolvatoTimerEvent(DoOnTimeIsUp);
            FTimer.OnMatchTimerStarted += new TSolvatoTimerEvent(DoOnMatchTimerStarted);

            FMatch.Timer = FTimer;

            InitializeNonSerializable();

            FMatch.OnGameBegin += new TSolvatoEvent(DoOnGameBegin);
            FMatch.OnGameEnd += new TSolvatoEvent(DoOnGameEnd);
            FMatch.OnGameMoveAdd += new TSolvatoEvent(DoOnGameMoveAdd);
            FMatch.OnGameMoveCancel += new TSolvatoEvent(DoOnGameMoveCancel);
            FMatch.OnMatchBegin += new TSolvatoEvent(DoOnMatchBegin);
            FMatch.OnMatchEnd += new TSolvatoEvent(DoOnMatchEnd);

        }

        /// <summary>
        /// Setting a window hands it the match and subscribes its OnDatagramRecieved to both
        /// receive and post. Setting null clears both delegates completely, which drops every other
        /// subscriber too. Assigning a second window without null first keeps the first window's
        /// subscriptions.
        /// </summary>
        public ISolvatoMainForm MainWindow 
        {
            get 
            {
                return FMainWindow;
            }
            set 
            {
                FMainWindow = value;
                if (FMainWindow != null) 
                {                    
                    FMainWindow.Match = FMatch;
                    FMainWindow.FillMatchList();
                    FOnDatagramRecieve += new TSolvatoDatagramEvent(FMainWindow.OnDatagramRecieved);
                    FOnDatagramPost += new TSolvatoDatagramEvent(FMainWindow.OnDatagramRecieved);
                }
                else 
                {
                    FOnDatagramRecieve = null;
                    FOnDatagramPost = null;
                }
            }
        }

        public bool AutoSave 
        {
            get 
            {
                return FAutoSave;
            }
            set 
            {
                FAutoSave = value;
            }
        }

        /// <summary>
        /// Read from the device manager, so it can differ from the port stored for serialization.
        /// </summary>
        public string ComPort
        {
            get 
            {
                return FDeviceManager.PortName;
            }
        }
        
        public bool IsListeningPort
        {
            get 
            {
                return FDeviceManager.IsConnected;
            }
        }
        
        public TSolvatoMatch Match 
        {
            get 
            {
                return FMatch;
            }
        }

        public TSolvatoBoardAutomat BoardAutomat 
        {
            get 
            {
                return FBoardAutomat;
            }
        }
        
        /// <summary>
        /// Checks run in order: connected with the match running, no games yet, match over,
        /// otherwise a paused match. A connected port whose match is over falls through to the
        /// later checks.
        /// </summary>
        public TSolvatoCorelState CorelState
        {
            get 
            {
                if (FDeviceManager.IsConnected && !FMatch.IsMatchOver)
                {
                    return TSolvatoCorelState.csListeningMatchInProgress;
                }
                
                if (FMatch.GameCount == 0)
                {
                    return TSolvatoCorelState.csNotListeningNoMatch;
                }

                if (FMatch.IsMatchOver)
                {
                    return TSolvatoCorelState.csNotListeningMatchOver;
                }

                return TSolvatoCorelState.csNotListeningMatchInProgress;
            }
        }

        /// <summary>
        /// The setter rebinds the player to the current device manager. The device painter keeps
        /// the player it was built with.
        /// </summary>
        public ISolvatoSoundPlayer SoundPlayer 
        {
            get 
            {
                return FSoundPlayer;
            } 
            set 
            {
                FSoundPlayer = value;
                if (FSoundPlayer != null) 
                {
                    FSoundPlayer.SetComManager(FDeviceManager);
                }
            }
        }

        public TSolvatoDatagramList RecievedDatagrams
        {
            get 
            {
                return FDatagramList;
            }
        }

        /// <summary>
        /// Loads the match by guid into FMatch. Board state, dice set, time limit and dice use are
        /// then aligned even when the load fails. Only a successful load refreshes the window
        /// lists, and that requires FMainWindow to be set.
        /// </summary>
        public bool RestoreMatch(string aMatchGuidString)
        {
            bool aMatchRestored = FMatch.LoadMatchFromFile(TSolvatoConst.GetMatchFileName(aMatchGuidString));
            if (FMatch.IsMatchOver) 
            {
                FBoardAutomat.Board.GameState = TSolvatoGameState.gsMatchOver;
            }

            if (FMatch.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice) 
            {                                
                FMatch.RestoreDiceSet(FMatch.MatchParameters.MatchGuid);
            }
            FBoardAutomat.Board.MaxSeconds = FMatch.MatchParameters.MatchTime;
            FBoardAutomat.Board.PlayerBlack.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            FBoardAutomat.Board.PlayerWhite.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            if (aMatchRestored) 
            {
                FMainWindow.FillMatchList();
                FMainWindow.ClearGameList();
                RestoreGame();
            }
            return aMatchRestored;
        }

        /// <summary>
        /// Expects Match.MatchParameters to be filled in first. It copies names, opens a match and
        /// a game in the datagram list keyed by the guid string, and sets the clock limits before
        /// StartMatch.
        /// </summary>
        public void NewMatch() 
        {
            FBoardAutomat.Board.PlayerBlack.PlayerName = Match.MatchParameters.Black.Name;
            FBoardAutomat.Board.PlayerWhite.PlayerName = Match.MatchParameters.White.Name;
            FDatagramList.NewMatch(FMatch.MatchParameters.MatchGuid.ToString());
            FDatagramList.NewGame();
            FTimer.MatchTime = (int)FMatch.MatchParameters.MatchTime;
            FTimer.MoveTime = (int)FMatch.MatchParameters.MoveTime;
            StartMatch();
        }

        /// <summary>
        /// Resets the board to its start state and applies the rules, time and dice use before
        /// FMatch.StartMatch, then tells state-change subscribers.
        /// </summary>
        public void StartMatch()
        {
            FBoardAutomat.Board.RulesType = Match.MatchParameters.RulesType;
            FBoardAutomat.Board.MaxSeconds = FMatch.MatchParameters.MatchTime;
            FBoardAutomat.Board.GameState = TSolvatoGameState.gsStartBoard;
            FBoardAutomat.Board.PlayerBlack.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            FBoardAutomat.Board.PlayerWhite.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            FMatch.StartMatch();
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }
        }
        
        /// <summary>
        /// Any format other than these three writes nothing.
        /// </summary>
        public void SaveMatch(string filename, FileFormat format) 
        {
            switch (format) 
            {
                case FileFormat.ffSgfFormat:
                    FMatch.SaveSgfMatch(filename);
                    break;
                case FileFormat.ffSolvatoFormat:
                    Serialize(filename);
                    break;
                case FileFormat.ffJellyFish:
                    FMatch.SaveJellyFish(filename);
                    break;
            }
        }

        /// <summary>
        /// An empty string keeps the current port; any other value disconnects first and switches
        /// ports. The device connects only while the match is not over, but the redraw, the state
        /// change and Continue run in either case.
        /// </summary>
        public void StartListenCom(string aComPort)
        {
            if (aComPort != "") 
            {
                FDeviceManager.Disconnect();                        
                FDeviceManager.PortName = aComPort;
                FComPortName = aComPort;
            }
            
            if (! FMatch.IsMatchOver) 
            {
                FDeviceManager.Connect();
            }
            FBoardAutomat.Board.PlayerBlack.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            FBoardAutomat.Board.PlayerWhite.UseRollDice = Match.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.dsUseNoDice;
            FBoardDevicePainter.DrawBoard();
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }

            // Start the timer
            FTimer.Continue();
        }

        /// <summary>
        /// The timer is paused before disconnecting; StartListenCom resumes it with Continue.
        /// </summary>
        public void StopListenCom()
        {
            FTimer.Pause();
            FDeviceManager.Disconnect();            
            if (FOnCorelStateChange != null) 
            {
                FOnCorelStateChange();
            }            
        }

        public void ShowModalMainWindow()
        {
            // Both show methods throw without a window and sync the display board before showing
            // it.
            if (FMainWindow == null) 
            {
                throw new Exception("There is no MainWindow in Corel");
            }

            FBoardAutomat.Board.Clone(FMainWindow.DisplayBoard);

            // The window and its datagram subscriptions are dropped after the modal display
            // closes. A later Show call needs a new window.
            FMainWindow.ShowModal();
            MainWindow = null;
        }

        public void ShowMainWindow()
        {
            if (FMainWindow == null) 
            {
                throw new Exception("There is no MainWindow in Corel");
            }

            FBoardAutomat.Board.Clone(FMainWindow.DisplayBoard);

            FMainWindow.Show();
        }

        /// <summary>
        /// Stops any running translator and replaces it, starts the new one, then replays the whole
        /// current match into it.
        /// </summary>
        public void SetNetTranslator(string host, string login, string password)
        {
            if (FNetTranslator != null)
            {
                FNetTranslator.Stop();
            }
            FNetTranslator = new NetTranslator(host, login, password);
            FNetTranslator.Start();
            TranslateCurrentMatch();
        }
		   
        /// <summary>
        /// Rebuilds the upload stream from stored games. In each game, move j is sent as number j +
        /// 1, and the game-end move is replaced by a score line.
        /// </summary>
        private void TranslateCurrentMatch()
        {
            if (FNetTranslator != null && FMatch != null)
            {
                FNetTranslator.AddMatch(FMatch.MatchParameters);
                int aVPB = 0;
                int aVPW = 0;

                TSolvatoGameResult[] aMatchProtocol = FMatch.MatchProtokol();
                List<TSolvatoGameResult> aCurrentResults = new List<TSolvatoGameResult>();
                for (int i = 0; i < FMatch.GameCount; i++)
                {
                    TSolvatoGame aGame = FMatch[i];                    
                    // A replayed game sends the same opening string as the live game did, by its
                    // Crawford state.
                    FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch[i].GameNo, 0, new string[] { aGame.IsCrawford ? ";set[0B0000e0c000Ee000C0E0000b00]" : ";set[0B0000e0c000Ee000C0E0000b01]" });
                    for (int j = 0; j < aGame.MoveCount; j++)
                    {
                        TSolvatoMoveBase aMv = aGame[j];

                        if (aMv is TSolvatoGameEndMove) 
                        {
                            // N-point scores are summed from winner points. For example, after
                            // games worth 2 and then 1 to White, the second score line reads PW:3.
                            if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.mtNPoints) 
                            {
                                // Calculate winner points by hand
                                if (aGame.GameResult != null && aGame.GameResult.Winner == TSolvatoPlayerColor.pcWhite)
                                {
                                    aVPW += aGame.GameResult.WinnerPoints;
                                }
                                if (aGame.GameResult != null && aGame.GameResult.Winner == TSolvatoPlayerColor.pcBlack)
                                {
                                    aVPB += aGame.GameResult.WinnerPoints;
                                }
                            }
                            else 
                            {
                                // Other match types recompute VP from the protocol entries of the
                                // games seen so far. This expects the protocol to hold one entry
                                // per game, in game order.
                                aCurrentResults.Add(aMatchProtocol[i]);
                                TSolvatoMatchResults aMatchSummary = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.mrtCustom, FMatch.MatchParameters.WinCondition, aCurrentResults.ToArray());

                                aVPW = aMatchSummary.White.VP;
                                aVPB = aMatchSummary.Black.VP;                                
                            }
                            // Add current match summary
                            FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch[i].GameNo, j + 1, new string[] { string.Format(";info[PW:{0},PB:{1}]", aVPW, aVPB) });
                        }
                        else 
                        {
                            FNetTranslator.AddMove(FMatch.MatchParameters.MatchGuid, FMatch[i].GameNo, j + 1, aMv.ToSgfString(), aMv.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The add and remove accessors lock on the instance, so concurrent subscribe and
        /// unsubscribe calls cannot lose updates.
        /// </summary>
        public event TSolvatoCorelEvent OnCorelEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {                
                FOnCorelEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                FOnCorelEvent -= value;
            }
        }
        public event TSolvatoEvent OnCorelStateChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {                
                FOnCorelStateChange += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                FOnCorelStateChange -= value;
            }
        }
        public event TSolvatoDatagramEvent OnDatagramRecieve
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                FOnDatagramRecieve += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                FOnDatagramRecieve -= value;
            }
        }
        public event TSolvatoDatagramEvent OnDatagramPost
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                FOnDatagramPost += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            {
                FOnDatagramPost -= value;
            }
        }

        /// <summary>
        /// Creates the parent directory and overwrites any existing file; the writer is closed even
        /// if serialization throws.
        /// </summary>
        public void Serialize(string filename)
        {
            string aPath = Path.GetDirectoryName(filename);
            if (! string.IsNullOrEmpty(aPath) && ! Directory.Exists(aPath)) 
            {
                Directory.CreateDirectory(aPath);
            }
            BinaryWriter writer = new BinaryWriter(File.Open(filename, FileMode.Create, FileAccess.Write));
            try 
            {
                Serialize(writer);
            } 
            finally 
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Only checks that IncomleteFilename exists; its contents are not checked.
        /// </summary>
        public bool CanDeserialize()
        {
            return CanDeserialize(IncomleteFilename);
        }
        
        public static bool CanDeserialize(string filename)
        {
            return File.Exists(filename);   
        }

        /// <summary>
        /// Returns false for a missing file. A wrong signature throws from the reader overload,
        /// after the file is closed.
        /// </summary>
        public bool Deserialize(string filename)
        {
            if (File.Exists(filename)) 
            {
                BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open, FileAccess.Read));
                try 
                {
                    Deserialize(reader);
                    return true;
                } 
                finally 
                {
                    reader.Close();
                }
            }
            return false;

        }

        /// <summary>
        /// Must run after FBoardAutomat is set; the painter and the handler capture the current
        /// board, automat and sound player.
        /// </summary>
        public void InitializeNonSerializable() 
        {
            FDeviceManager = new TSolvatoComManager();
            if (FSoundPlayer != null) 
            {
                FSoundPlayer.SetComManager(FDeviceManager);
            }
            FDeviceManager.OnReceiveDatagram += new TSolvatoDatagramEvent(DoOnRecieveDatagram);
            FDeviceManager.OnPostDatagram += new TSolvatoDatagramEvent(DoOnPostDatagram);
            FBoardDevicePainter = new TSolvatoDevicePainter(FBoardAutomat.Board, FDeviceManager, FSoundPlayer);
            FDatagramHandler = new TSolvatoDatagramHandler();
            FDatagramHandler.BoardAutomat = FBoardAutomat;
        }

        /// <summary>
        /// Layout: the 'SOLVATO' signature, the port name, then the datagram list, the match, the
        /// automat and the timer. Deserialize must read in exactly this order.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // Three signature bytes, which Deserialize compares one by one.
            writer.Write((byte)'B');
            writer.Write((byte)'Z');
            writer.Write((byte)'M');
            // BinaryWriter.Write(string) stores a length prefix that ReadString reads back;
            // FComPortName must not be null here.
            writer.Write(FComPortName);
            FDatagramList.Serialize(writer);
            FMatch.Serialize(writer);
            FBoardAutomat.Serialize(writer);
            FTimer.Serialize(writer);
        }

        public void Deserialize(BinaryReader reader)
        {
            // Short-circuit evaluation stops reading at the first wrong byte.
            if (reader.ReadByte() != 'B' || reader.ReadByte() != 'Z' || reader.ReadByte() != 'M') 
            {
                throw new Exception("It's Not a SOLVATO format file");
            }
            FComPortName = reader.ReadString();
            // A different stored port disconnects and switches ports without reconnecting;
            // StartListenCom must be called to listen again.
            if (FDeviceManager.PortName != FComPortName) 
            {
                FDeviceManager.Disconnect();                        
                FDeviceManager.PortName = FComPortName;
            }
            FDatagramList.Deserialize(reader);
            FMatch.Deserialize(reader);
            // The rules type comes from the match just read and is applied before the automat
            // reads its own part.
            FBoardAutomat.Board.RulesType = FMatch.MatchParameters.RulesType;
            FBoardAutomat.Deserialize(reader);
            FTimer.Deserialize(reader);
        }

        /// <summary>
        /// The translator object is kept after stopping; SetNetTranslator stops it again before
        /// replacing it.
        /// </summary>
        public void StopNetTranslator()
        {
            if (FNetTranslator != null)
            {
                FNetTranslator.Stop();
            }
        }

 
    }
}
