using System;
using System.IO;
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
            c[1] = 2; c[12] = 5; c[17] = 3; c[19] = 5;
            c[24] = 2; c[13] = 5; c[8] = 3; c[6] = 5;
            return c;
        }

        /// <summary>Packs counts as TSolvatoDatagramHandler unpacks them: point 12-i from bit 12 down, point 13+i from bit 0 up.</summary>
        public static TSolvatoDatagramPM PM(int[] counts, TSolvatoButtons white, TSolvatoButtons black)
        {
            var dg = new TSolvatoDatagramPM { T1 = (ushort)white, T2 = (ushort)black };
            for (int i = 0; i < 13; i++)
            {
                int f = 0;
                for (int b = 0; b < counts[12 - i]; b++) f |= 1 << (12 - b);
                for (int b = 0; b < counts[13 + i]; b++) f |= 1 << b;
                dg.F[i] = (ushort)f;
            }
            return dg;
        }

        public readonly TSolvatoCorel Corel;
        public int[] Counts = Start();

        public BoardDriver(TSolvatoCorel corel) { Corel = corel; }

        public void Send(TSolvatoButtons white, TSolvatoButtons black)
        {
            typeof(TSolvatoCorel).GetMethod("DoOnRecieveDatagram", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Corel, new object[] { PM(Counts, white, black) });
        }

        public void White(TSolvatoButtons b) { Send(b, TSolvatoButtons.None); }
        public void Black(TSolvatoButtons b) { Send(TSolvatoButtons.None, b); }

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
        readonly string dir = Path.Combine(Path.GetTempPath(), "corel-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Environment.CurrentDirectory;

        public CorelTests() { Directory.CreateDirectory(dir); Environment.CurrentDirectory = dir; }
        public void Dispose() { Environment.CurrentDirectory = oldDir; }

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
            Assert.Equal("01:B(2,4) 8/4;6/4", b.Corel.Match.CurrentGame[0].ToString());
            Assert.Equal(TSolvatoPlayerColor.White, board.ActivePlayerId);
        }

        [Fact]
        public void TakenDoubleRaisesTheCube()
        {
            var b = OpeningPlayed(3);
            var board = b.Corel.BoardAutomat.Board;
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
            b.White(TSolvatoButtons.Pass);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(TSolvatoPlayerColor.Black, b.Corel.Match[0].GameResult.Winner);
            Assert.True(b.Corel.Match.IsMatchOver);
            Assert.Equal(TSolvatoGameState.gsMatchOver, b.Corel.BoardAutomat.Board.GameState);
            Assert.Equal(TSolvatoCorelState.csNotListeningMatchOver, b.Corel.CorelState);
        }
    }
}
