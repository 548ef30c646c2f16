/*
 * Runs TSolvatoCorel through whole games with no board attached. BoardDriver holds the 26 point
 * counts a board would report, packs them with one side's button presses into PM datagrams and
 * pushes each one into the corel's receive handler. A test changes Counts to mimic a moved
 * checker, then sends a press. Results are read from the match, its current game, the board
 * automat and files in a per-test directory; some tests skip datagrams and call the match
 * directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ralvoro.Corel;
using Ralvoro.DiceSet.FileStore;
using Ralvoro.Types;
using Xunit;

namespace Ralvoro.Tests
{
    /// <summary>
    /// Builds board datagrams and hands them to a TSolvatoCorel as its com manager does.
    /// </summary>
    public class BoardDriver
    {
        /// <summary>The standard backgammon start position, as the board's 26 point counts.</summary>
        public static int[] Start()
        {
            var c = new int[26];
            // Indexes 1, 12, 17 and 19 hold the side that moves toward higher indexes, black in
            // these tests; 24, 13, 8 and 6 hold the side moving down. Each side has 2 + 5 + 3 + 5
            // = 15 checkers, and indexes 0 and 25 start empty.
            c[1] = 2; c[12] = 5; c[17] = 3; c[19] = 5;
            c[24] = 2; c[13] = 5; c[8] = 3; c[6] = 5;
            return c;
        }

        /// <summary>Packs counts as TSolvatoDatagramHandler unpacks them: point 12-i from bit 12 down, point 13+i from bit 0 up; a stack shows as 6, off the shared middle bit.</summary>
        public static TSolvatoDatagramPM PM(int[] counts, TSolvatoButtons white, TSolvatoButtons black)
        {
            var dg = new TSolvatoDatagramPM { T1 = (ushort)white, T2 = (ushort)black };
            for (int i = 0; i < 13; i++)
            {
                int f = 0;
                // Example, column 0 of the start position: point 12 holds 5, setting bits 12 down
                // to 8, and point 13 holds 5, setting bits 0 to 4, so F[0] is 0x1F1F. A stack of 6
                // from the top ends at bit 7 and one from the bottom at bit 5. Column 12 carries
                // indexes 0 and 25.
                for (int b = 0; b < Math.Min(counts[12 - i], 6); b++) f |= 1 << (12 - b);
                for (int b = 0; b < Math.Min(counts[13 + i], 6); b++) f |= 1 << b;
                dg.F[i] = (ushort)f;
            }
            return dg;
        }

        public readonly TSolvatoCorel Corel;
        public int[] Counts = Start();

        public BoardDriver(TSolvatoCorel corel) { Corel = corel; }

        public void Send(TSolvatoButtons white, TSolvatoButtons black)
        {
            // The receive handler is not public, so it is found by its exact name through
            // reflection. If the name does not match, GetMethod returns null and the call fails.
            // Each Send carries the whole of Counts, so the position and the press arrive
            // together.
            typeof(TSolvatoCorel).GetMethod("DoOnRecieveDatagram", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Corel, new object[] { PM(Counts, white, black) });
        }

        public void White(TSolvatoButtons b) { Send(b, TSolvatoButtons.None); }
        public void Black(TSolvatoButtons b) { Send(TSolvatoButtons.None, b); }

        /// <summary>
        /// Changes only the driver's counts; the corel sees the move only with the next Send.
        /// </summary>
        public void MoveChecker(int from, int to) { Counts[from]--; Counts[to]++; }
    }

    /// <summary>
    /// Records what TSolvatoCorel tells its main window.
    /// </summary>
    public class RecordingWindow : ISolvatoMainForm
    {
        public string Calls = "";
        public TSolvatoMatch Match { get; set; }
        public TSolvatoBoard DisplayBoard { get; } = new TSolvatoBoard(new TSolvatoStateList());
        public void DoOnGameBegin() { Calls += "GameBegin;"; }
        public void DoOnGameMoveAdd() { Calls += "MoveAdd;"; }
        public void DoOnGameMoveCancel() { Calls += "MoveCancel;"; }
        public void DoOnGameEnd() { Calls += "GameEnd;"; }
        public void DoOnMatchBegin() { Calls += "MatchBegin;"; }
        public void DoOnMatchEnd() { Calls += "MatchEnd;"; }
        public void FillMatchList() { Calls += "FillMatchList;"; }
        public void ClearGameList() { Calls += "ClearGameList;"; }
        public void OnDisplayBoardChanged() { }
        public void OnDatagramRecieved(TSolvatoDatagram dg) { }
        public void Show() { }
        public bool ShowModal() { return true; }
        public void UpdateTimers() { }
    }

    public class CorelTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own directory under the
        /// temp path, made current by the constructor. Dispose restores the old directory but
        /// leaves the test directory on disk.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "corel-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Environment.CurrentDirectory;

        public CorelTests() { Directory.CreateDirectory(dir); Environment.CurrentDirectory = dir; }
        public void Dispose() { Environment.CurrentDirectory = oldDir; }

        /// <summary>
        /// The parameters are filled in between p.New() and corel.NewMatch, so the match starts
        /// with them. A FromFile set gets a fresh Guid, by which the stored set is found again
        /// later. For Russian backgammon only the driver's counts change, to 15 checkers on index 1
        /// and 15 on index 13.
        /// </summary>
        static BoardDriver NewMatch(byte points, TSolvatoDiceSetType dice = TSolvatoDiceSetType.Manual, RulesType rules = RulesType.Backgammon, string diceFile = "")
        {
            var corel = new TSolvatoCorel("");
            corel.Match.DiceSetManager = TSolvatoDiceSetGameFile.DiceSetManager;
            var p = corel.Match.MatchParameters;
            p.New();
            p.Black.Name = "Bert"; p.White.Name = "Anna";
            p.WinCondition = points;
            p.RulesType = rules;
            p.DiceSet.DiceSetType = dice;
            p.DiceSet.Filename = diceFile;
            if (dice == TSolvatoDiceSetType.FromFile) p.DiceSet.Guid = Guid.NewGuid();
            corel.NewMatch();
            var b = new BoardDriver(corel);
            if (rules == RulesType.RussianBackgammon) { b.Counts = new int[26]; b.Counts[1] = 15; b.Counts[13] = 15; }
            return b;
        }

        /// <summary>Starts game 1 and plays black's 4-2 opening from points 17 and 19 to 21.</summary>
        static BoardDriver OpeningPlayed(byte points)
        {
            var b = NewMatch(points);
            // The dice go in as separate presses, 4 then 2, and the checkers are moved in Counts
            // before black's Ok, so that datagram carries the new position.
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Die4);
            b.Black(TSolvatoButtons.Die2);
            b.MoveChecker(17, 21); b.MoveChecker(19, 21);
            b.Black(TSolvatoButtons.Ok);
            return b;
        }

        [Fact]
        public void StartPositionWithOkStartsTheGameAndAMoveIsRecorded()
        {
            var b = NewMatch(3);
            var board = b.Corel.BoardAutomat.Board;
            // With one checker missing from index 1, the reported position is not the start, so
            // white's Ok starts no game; once the checker is back, the same press starts game 1.
            b.Counts[1] = 1;
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(0, b.Corel.Match.GameCount);
            b.Counts[1] = 2;
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(1, b.Corel.Match.GameCount);
            Assert.Equal(TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE, board.GameState);
            b.Black(TSolvatoButtons.Die4);
            b.Black(TSolvatoButtons.Die2);
            b.MoveChecker(17, 21); b.MoveChecker(19, 21);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(1, b.Corel.Match.CurrentGame.MoveCount);
            // The dice show smaller first, (2,4), though they were entered 4 then 2. Points read
            // from black's side: 17 is 25 - 17 = 8, 19 is 6 and 21 is 4, giving 8/4;6/4.
            Assert.Equal("01:B(2,4) 8/4;6/4", b.Corel.Match.CurrentGame[0].ToString());
            Assert.Equal(TSolvatoPlayerColor.White, board.ActivePlayerId);
        }

        [Fact]
        public void TakenDoubleRaisesTheCube()
        {
            var b = OpeningPlayed(3);
            var board = b.Corel.BoardAutomat.Board;
            // Four datagrams: white doubles and confirms, then black takes and confirms; the take
            // becomes the game's second entry, after black's opening move.
            b.White(TSolvatoButtons.Double);
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Take);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(2, board.RateDie.RateLevel);
            var take = (TSolvatoDoubleMove)b.Corel.Match.CurrentGame[1];
            Assert.True(take.Take);
            Assert.Equal(TSolvatoPlayerColor.White, board.ActivePlayerId);
            Assert.Null(b.Corel.Match.CurrentGame.GameResult);
        }

        [Fact]
        public void PassedDoubleEndsTheGameAtTheCubeLevel()
        {
            var b = OpeningPlayed(3);
            var match = b.Corel.Match;
            b.White(TSolvatoButtons.Double);
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Pass);
            b.Black(TSolvatoButtons.Ok);
            // The refused double does not raise the cube, so white's win is worth 1 point, 1 of
            // the 3 needed, and the board waits for the next game.
            Assert.Equal(TSolvatoPlayerColor.White, match[0].GameResult.Winner);
            Assert.Equal(1, match[0].GameResult.WinnerPoints);
            Assert.Equal(1, match.MatchParameters.White.Points);
            Assert.False(match.IsMatchOver);
            Assert.Equal(TSolvatoGameState.SOLVATO_WAITING_TO_START, b.Corel.BoardAutomat.Board.GameState);
            Assert.True(File.Exists(match.SgfFilename + ".sgf"));
        }

        [Fact]
        public void OnePointMatchEndsAfterOneGame()
        {
            var b = OpeningPlayed(1);
            // With no double pending, white's Pass gives up the game; black's 1 point meets the
            // 1-point target, so the match ends and the corel stops listening.
            b.White(TSolvatoButtons.Pass);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(TSolvatoPlayerColor.Black, b.Corel.Match[0].GameResult.Winner);
            Assert.True(b.Corel.Match.IsMatchOver);
            Assert.Equal(TSolvatoGameState.gsMatchOver, b.Corel.BoardAutomat.Board.GameState);
            Assert.Equal(TSolvatoCorelState.csNotListeningMatchOver, b.Corel.CorelState);
        }
        [Fact]
        public void CrawfordGameIsTheOneAfterAPlayerFirstReachesOneShort()
        {
            // Works on the match directly. White's first game scores 2, one short of 3, so game 2
            // is Crawford; black wins it for 1, and game 3 is not Crawford. Black's gammon called
            // with 1 scores 2, giving 1 + 2 = 3 and two game wins, which ends the match.
            var match = NewMatch(3).Corel.Match;
            match.GameStart("");
            Assert.False(match.CurrentGame.IsCrawford);
            Assert.Equal(TSolvatoGameState.gsStartBoard, match.GameEnd(TSolvatoPlayerColor.White, 2, 15, false, TSolvatoGameWinType.Normal));
            match.GameStart("");
            Assert.True(match.CurrentGame.IsCrawford);
            match.GameEnd(TSolvatoPlayerColor.Black, 1, 15, false, TSolvatoGameWinType.Normal);
            match.GameStart("");
            Assert.False(match.CurrentGame.IsCrawford);
            Assert.Equal(TSolvatoGameState.gsMatchOver, match.GameEnd(TSolvatoPlayerColor.Black, 1, 3, false, TSolvatoGameWinType.Gammon));
            Assert.Equal(3, match.MatchParameters.Black.Points);
            Assert.Equal(2, match.MatchParameters.Black.GameWins);
            Assert.True(match.IsMatchOver);
        }

        [Fact]
        public void FixedGamesAndMoneyGameDecideTheEndByGames()
        {
            // FixedGames reads the target 2 as a number of games: a 4-point first game leaves the
            // match running and the second game ends it. Under MoneyGame, after StartMatch, one
            // game ends the match and the protocol has a single entry.
            var match = NewMatch(2).Corel.Match;
            match.MatchParameters.MatchType = TSolvatoMatchWinType.FixedGames;
            match.GameStart("");
            Assert.Equal(TSolvatoGameState.gsStartBoard, match.GameEnd(TSolvatoPlayerColor.White, 4, 15, false, TSolvatoGameWinType.Normal));
            match.GameStart("");
            Assert.Equal(TSolvatoGameState.gsMatchOver, match.GameEnd(TSolvatoPlayerColor.White, 1, 15, false, TSolvatoGameWinType.Normal));
            match.MatchParameters.MatchType = TSolvatoMatchWinType.MoneyGame;
            match.StartMatch();
            match.GameStart("");
            Assert.Equal(TSolvatoGameState.gsMatchOver, match.GameEnd(TSolvatoPlayerColor.Black, 1, 15, false, TSolvatoGameWinType.Normal));
            Assert.Single(match.MatchProtokol());
        }

        [Fact]
        public void GeneratedDiceSetGivesTheOpeningRollAtTheCursor()
        {
            var b = NewMatch(3, TSolvatoDiceSetType.Generate);
            var match = b.Corel.Match;
            Assert.Equal(0, match.GetCurrentDiceFromSet());
            b.White(TSolvatoButtons.Ok);
            // The value holds the opening roll as two unequal digits, white's die in the tens and
            // black's in the ones. For 53, Roll writes "53" to DiceString and white, with the
            // higher 5, moves first; afterwards the cursor holds a next roll from 11 to 66.
            int opening = match.GetCurrentDiceFromSet();
            Assert.NotEqual(opening / 10, opening % 10);
            b.White(TSolvatoButtons.Roll);
            Assert.Equal(string.Format("{0}{1}", opening / 10, opening % 10), match.CurrentGame.DiceString);
            Assert.Equal(opening / 10 > opening % 10 ? TSolvatoPlayerColor.White : TSolvatoPlayerColor.Black, b.Corel.BoardAutomat.Board.ActivePlayerId);
            Assert.Equal(TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE, b.Corel.BoardAutomat.Board.GameState);
            Assert.InRange(match.GetCurrentDiceFromSet(), 11, 66);
        }

        [Fact]
        public void FromFileDiceComeFromASavedSgf()
        {
            // Saves an SGF whose game 1 rolls 3-1 and 5-2 and whose game 2 rolls 6-4. The next
            // match reads it as its dice set: 31 then 52, and 64 after NextDiceSet.
            var played = NewMatch(3).Corel.Match;
            played.GameStart("");
            played.CurrentGame.AddDice(3, 1);
            played.CurrentGame.AddDice(5, 2);
            played.GameEnd(TSolvatoPlayerColor.White, 1, 15, false, TSolvatoGameWinType.Normal);
            played.GameStart("");
            played.CurrentGame.AddDice(6, 4);
            played.SaveSgfMatch("dice.sgf");

            var b = NewMatch(3, TSolvatoDiceSetType.FromFile, diceFile: "dice.sgf");
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(31, b.Corel.Match.GetCurrentDiceFromSet());
            Assert.Equal(52, b.Corel.Match.GetNextDiceFromSet());
            b.Corel.Match.NextDiceSet();
            Assert.Equal(64, b.Corel.Match.GetCurrentDiceFromSet());
            // The dice-set store lies under the user's ApplicationData folder, outside the test
            // directory; the entry is found by this match's fresh Guid.
            var stored = new TSolvatoDiceSetManagerFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvoro", "diceset.sav"));
            stored.Deserialize();
            Assert.Equal(2, stored.GetDiceSetList().First(s => s.Info.Guid == b.Corel.Match.MatchParameters.DiceSet.Guid).GameCount);
        }

        [Fact]
        public void SavedMatchFilesReadBack()
        {
            var b = OpeningPlayed(3);
            b.White(TSolvatoButtons.Double);
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Pass);
            b.Black(TSolvatoButtons.Ok);
            string name = b.Corel.Match.SgfFilename;

            // In the parsed SGF, node 0 of game 0 holds white's name under PW, and node 1 holds
            // black's first move under B, starting with the dice 24.
            var sgf = new Ralvoro.FileFormats.Sgf.TSgfMatchParser().Parse(File.ReadAllText(name + ".sgf"));
            Assert.Equal(1, sgf.GameCount);
            Assert.Equal("Anna", sgf[0][0]["PW"].DefaultValue);
            Assert.StartsWith("24", sgf[0][1]["B"].DefaultValue);
            Assert.Contains("Anna : 0", File.ReadAllText(name + ".mat"));
            Assert.Contains("Doubles => 2", File.ReadAllText(name + ".mat"));

            var back = new TSolvatoCorel("");
            // The .solvato file, read into a new corel, restores the game, white's point and the
            // board, where 'C' at index 21 marks the two black checkers moved there.
            Assert.True(back.Deserialize(name + ".solvato"));
            Assert.Equal(1, back.Match.GameCount);
            Assert.Equal(b.Corel.Match.CurrentGame[0].ToString(), back.Match.CurrentGame[0].ToString());
            Assert.Equal(1, back.Match.MatchParameters.White.Points);
            Assert.Equal('C', back.BoardAutomat.Board.ShortPositionString[21]);
            new TSolvatoBoard(new TSolvatoStateList()).Serialize(new BinaryWriter(new MemoryStream()));
        }

        [Fact]
        public void RestoreMatchReadsTheMatchStore()
        {
            var b = OpeningPlayed(3);
            var guid = b.Corel.Match.MatchParameters.MatchGuid.ToString();
            var back = new TSolvatoCorel("");
            var window = new RecordingWindow();
            back.MainWindow = window;
            // The test never saves explicitly, yet RestoreMatch finds the match by its Guid
            // string; restoring also tells the window to clear its game list.
            Assert.True(back.RestoreMatch(guid));
            Assert.Equal("Bert", back.Match.MatchParameters.Black.Name);
            Assert.Equal("01:B(2,4) 8/4;6/4", back.Match.CurrentGame[0].ToString());
            Assert.Contains("ClearGameList", window.Calls);
            Assert.False(back.RestoreMatch(Guid.NewGuid().ToString()));
        }

        [Fact]
        public void WithdrawnBeaverAsksTheBeaveringPlayerAgain()
        {
            var b = OpeningPlayed(3);
            var board = b.Corel.BoardAutomat.Board;
            b.Corel.Match.MatchParameters.MatchType = TSolvatoMatchWinType.MoneyGame;
            b.White(TSolvatoButtons.Double);
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Beaver);
            Assert.Equal(TSolvatoGameState.SOLVATO_WAIT_FOR_BEAVER_EVAL, board.GameState);
            // White's Clear while judging the beaver withdraws it: black is asked again, with the
            // cube still at 2.
            b.White(TSolvatoButtons.Clear);
            Assert.Equal(TSolvatoGameState.SOLVATO_ASK_FOR_BEAVER, board.GameState);
            Assert.Equal(TSolvatoPlayerColor.Black, board.ActivePlayerId);
            Assert.Equal(2, board.RateDie.RateLevel);
        }

        [Fact]
        public void AClonedMoveKeepsTheDieOfEachReorderedSlot()
        {
            // Black's dice are 3 and 5: 10 to 13 uses the 3 and 4 to 9 uses the 5, so each
            // movement must keep its own die when the move is cloned.
            var move = new TSolvatoMove(3, 5, TSolvatoPlayerColor.Black);
            Assert.True(move.AddMovement(10, 13, false));
            Assert.True(move.AddMovement(4, 9, false));
            Assert.True(move.Equal(move.Clone()));
        }

        [Fact]
        public void LongBackgammonMoveIsFoundFromTheBoard()
        {
            var b = NewMatch(3, rules: RulesType.RussianBackgammon);
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(1, b.Corel.Match.GameCount);
            b.Black(TSolvatoButtons.Die6);
            b.Black(TSolvatoButtons.Die3);
            // The board shows one checker going 1 to 10 for a 6-3; the corel records two
            // movements, the first from 1 and the last to 10.
            b.MoveChecker(1, 10);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(1, b.Corel.Match.CurrentGame.MoveCount);
            var move = (TSolvatoMoveMove)b.Corel.Match.CurrentGame[0];
            Assert.Equal(1, move.Movements[0].MoveFrom);
            Assert.Equal(10, move.Movements[1].MoveTo);
        }

        [Fact]
        public void HitCheckerGoesToTheOpponentsBar()
        {
            var b = NewMatch(3);
            var board = b.Corel.BoardAutomat.Board;
            b.White(TSolvatoButtons.Ok);
            b.Black(TSolvatoButtons.Die6);
            b.Black(TSolvatoButtons.Die4);
            b.MoveChecker(1, 7); b.MoveChecker(1, 5);
            b.Black(TSolvatoButtons.Ok);
            b.White(TSolvatoButtons.Die6);
            b.White(TSolvatoButtons.Die1);
            // Black's 6-4 left single checkers on 7 and 5. For white's turn, one checker each
            // leaves 6 and 8 and lands on 5, replacing black's checker there, and on 4, while the
            // hit black checker appears at index 0.
            b.Counts[6]--; b.Counts[5] = 1; b.Counts[0] = 1; b.Counts[8]--; b.Counts[4] = 1;
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(2, b.Corel.Match.CurrentGame.MoveCount);
            Assert.Contains("*", b.Corel.Match.CurrentGame[1].ToString());
            Assert.Equal('B', board.ShortPositionString[0]);
            Assert.Equal('b', board.ShortPositionString[5]);
        }

        [Fact]
        public void ClearUndoesTheLastMove()
        {
            var b = OpeningPlayed(3);
            var board = b.Corel.BoardAutomat.Board;
            string before = board.ShortPositionString;
            // Black's Clear after its finished move changes nothing. White's Clear then undoes
            // black's opening, and index 17 shows 'D' again for its three checkers, though the
            // datagram still reports the moved position.
            b.Black(TSolvatoButtons.Clear);
            Assert.Equal(1, b.Corel.Match.CurrentGame.MoveCount);
            b.White(TSolvatoButtons.Clear);
            Assert.Equal(0, b.Corel.Match.CurrentGame.MoveCount);
            Assert.Equal(TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE, board.GameState);
            Assert.NotEqual(before, board.ShortPositionString);
            Assert.Equal('D', board.ShortPositionString[17]);
        }
    }
}
