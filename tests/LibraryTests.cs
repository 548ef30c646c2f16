/*
 * Tests the library side of the program: match scoring under the 30-point methods, SGF parsing,
 * JellyFish match text output, the player clock, the string print and scan helpers, and dice sets
 * saved to a file and read back. Each test builds its inputs directly, calls the public API and
 * checks the returned values or the produced text. Only the timer test waits on an event raised
 * while the clock runs, and only the dice-set test touches the disk, through a uniquely named temp
 * file.
 */
using System;
using System.IO;
using System.Threading;
using Ralvoro.DiceSet;
using Ralvoro.DiceSet.FileStore;
using Ralvoro.FileFormats.JellyFish;
using Ralvoro.FileFormats.Sgf;
using Ralvoro.MatchResults;
using Ralvoro.Random;
using Ralvoro.Timer;
using Ralvoro.Types;
using Ralvoro.Utils;
using Xunit;

namespace Ralvoro.Tests
{
    public class MatchResultsTests
    {
        [Fact]
        public void Method1SumsSmallMatchPointsAndSplitsThirtyVictoryPoints()
        {
            // Black wins the first game with arguments 5 and 2, and White wins the second with 1
            // and 1, both normal wins. The expected small match points are 250 for Black and 110
            // for White.
            var games = new[] {
                new TSolvatoGameResult(TSolvatoPlayerColor.Black, 5, 2, TSolvatoGameWinType.Normal),
                new TSolvatoGameResult(TSolvatoPlayerColor.White, 1, 1, TSolvatoGameWinType.Normal) };
            var r = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.Method1Points30, 2, games);
            Assert.Equal(250, r.Black.SMP);
            Assert.Equal(110, r.White.SMP);
            // The 140-point gap between 250 and 110 gives 4 international match points. This line
            // and the next check the table lookups directly rather than through the summary.
            Assert.Equal(4, InternationalMatchPoints.GetIMP(140));
            Assert.Equal(27, VictoryPoints.GetVP30(26, 75));
            // The side with more small match points must get more than half of the victory points,
            // and the two totals must add up to 30.
            Assert.True(r.Black.VP > 15);
            Assert.Equal(30, r.Black.VP + r.White.VP);
        }

        [Fact]
        public void Method2ConvertsEachGameAndMethod3ScoresPairs()
        {
            // White's proposed win converts to 150 and Black's backgammon to 1800, as the IMP
            // lookups below expect.
            var games = new[] {
                new TSolvatoGameResult(TSolvatoPlayerColor.White, 15, 1, TSolvatoGameWinType.Propose),
                new TSolvatoGameResult(TSolvatoPlayerColor.Black, 15, 4, TSolvatoGameWinType.Backgammon) };
            // Method 2 converts each game to IMPs on its own and credits them to that game's
            // winner.
            var m2 = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.Method2Points30, 2, games);
            Assert.Equal(InternationalMatchPoints.GetIMP(150), m2.White.IMP);
            Assert.Equal(InternationalMatchPoints.GetIMP(1800), m2.Black.IMP);
            // Method 3 nets the games first: 1800 − 150 = 1650 goes to Black, and White gets no
            // IMPs.
            var m3 = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.Method3Points30, 2, games);
            Assert.Equal(InternationalMatchPoints.GetIMP(1800 - 150), m3.Black.IMP);
            Assert.Equal(0, m3.White.IMP);
            Assert.True(m3.Black.VP > m3.White.VP);
        }

        [Fact]
        public void TieGivesFifteenEachAndNoGamesGivesNothing()
        {
            // Each player wins one game with the same arguments, so the totals are equal and the
            // 30 victory points split evenly.
            var games = new[] {
                new TSolvatoGameResult(TSolvatoPlayerColor.Black, 3, 1, TSolvatoGameWinType.Normal),
                new TSolvatoGameResult(TSolvatoPlayerColor.White, 3, 1, TSolvatoGameWinType.Normal) };
            var r = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.Method1Points30, 2, games);
            Assert.Equal(15, r.Black.VP);
            Assert.Equal(15, r.White.VP);
            // An empty game list gives no victory points to either side, rather than a 15–15
            // split.
            var none = TSolvatoMatchResults.GetMatchSummary(TSolvatoMatchResultMethodType.Method1Points30, 2, new TSolvatoGameResult[0]);
            Assert.Equal(0, none.Black.VP + none.White.VP);
        }

        [Fact]
        public void PointsTwentyMethodsAndBadCubeThrow()
        {
            var games = new[] { new TSolvatoGameResult(TSolvatoPlayerColor.Black, 3, 1, TSolvatoGameWinType.Normal) };
            // GetMatchSummary must throw for each of the three 20-point methods.
            foreach (var m in new[] { TSolvatoMatchResultMethodType.Method1Points20, TSolvatoMatchResultMethodType.Method2Points20, TSolvatoMatchResultMethodType.Method3Points20 })
                Assert.ThrowsAny<Exception>(() => TSolvatoMatchResults.GetMatchSummary(m, 2, games));
            // GetSMP is expected to throw for these arguments.
            Assert.ThrowsAny<Exception>(() => SmallMatchPoints.GetSMP(3, 3, false, false));
        }
    }

    public class FileFormatTests
    {
        [Fact]
        public void SgfParserReadsGamesMovesAndNamedValues()
        {
            // The string holds two games. The first has a root node with FF and GM and two move
            // nodes, and the second has one move node. A name:value pair inside a property's
            // brackets becomes a named sub-value.
            var match = new TSgfMatchParser().Parse("(;FF[4]GM[6]\n;B[dice:42][move:8/4 6/4];W[dice:31])(;B[dice:53])");
            Assert.Equal(2, match.GameCount);
            // The root node counts as move 0, so the first game has three moves.
            Assert.Equal(3, match[0].MoveCount);
            // Lookups ignore case: "ff" finds FF here, and "MOVE" and "DICE" find lower-case names
            // below. A plain bracketed value is read through DefaultValue.
            Assert.Equal("4", match[0][0]["ff"].DefaultValue);
            Assert.Equal("42", match[0][1]["B"]["dice"].Value);
            Assert.Equal("8/4 6/4", match[0][1]["B"]["MOVE"].Value);
            Assert.Equal("53", match[1][0]["B"]["DICE"].Value);
            // An index past the last move returns null instead of throwing.
            Assert.Null(match[0][5]);
            // Whitespace between properties and between nodes is skipped, and the same three moves
            // result.
            var spaced = new TSgfMatchParser().Parse("(;FF[4] GM[6] ;B[dice:42] ;W[dice:31])");
            Assert.Equal(3, spaced[0].MoveCount);
            Assert.Equal("6", spaced[0][0]["GM"].DefaultValue);
            Assert.Equal("31", spaced[0][2]["W"]["dice"].Value);
        }

        [Fact]
        public void JellyFishWriterLaysOutMovesDoublesAndScores()
        {
            // A 3-point match between two named players. As the column layout below shows, true in
            // AddMove, AddDouble and FinishGame means the first player.
            var w = new MatchWriter(3, "Anna", "Bert");
            w.NewGame(1);
            w.AddMove(true, "31: 8/5 6/5");
            w.AddMove(false, "42: 8/4 6/4");
            // The first player doubles to 2 and the opponent drops. That ends the game with 2
            // points to the first player.
            w.AddDouble(true, 2, false);
            w.FinishGame(true, 2);
            w.NewGame(2);
            w.AddMove(false, "65: 24/13");
            string s = w.ToString();
            // The header starts with a space before the point count.
            Assert.StartsWith(" 3 point match\n", s);
            Assert.Matches(@"\n  1\) 31: 8/5 6/5 {20,}42: 8/4 6/4 +\n  2\)  Doubles => 2 {20,}Drops +\n     Wins 2 points\n", s);
            // Game 2's score line already counts the 2 points from game 1. A move by the second
            // player alone leaves the left column blank, padded with 30 or more spaces.
            Assert.Matches(@"Game 2\n Anna : 2 +Bert : 0 +\n  1\) {30,}65: 24/13", s);
            // Two moves in a row from the same side are rejected with a plain Exception.
            // Assert.Throws requires that exact type, not a subclass.
            Assert.Throws<Exception>(() => { w.AddMove(true, "a"); w.AddMove(true, "b"); });
        }
    }

    public class TimerTests
    {
        [Fact]
        public void ClockSpendsMoveDelayFirstThenMatchTimeAndReportsTimeUp()
        {
            var t = new TSolvatoTimer();
            t.MatchTime = 0;
            t.MoveTime = 1;
            // Two seconds of match time: set through the stream, as a restored match would.
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            // The stream holds one byte followed by six 32-bit integers. After Deserialize the
            // test expects each player to show two seconds.
            bw.Write((byte)0); bw.Write(2); bw.Write(1); bw.Write(2); bw.Write(2); bw.Write(1); bw.Write(1);
            ms.Position = 0;
            t.Deserialize(new BinaryReader(ms));
            Assert.Equal("00:02", t.TimeLeft(TSolvatoPlayerColor.Black));
            TSolvatoPlayerColor started = TSolvatoPlayerColor.None, up = TSolvatoPlayerColor.None;
            // The clock runs on its own while the test thread waits, so the test blocks on this
            // event instead of polling.
            var done = new ManualResetEvent(false);
            t.OnMatchTimerStarted += p => started = p;
            t.OnTimeIsUp += p => { up = p; done.Set(); };
            // Switching to Black starts Black's clock. The one-second move delay runs out first,
            // then the match-time-started event fires, and once the two seconds of match time are
            // used up, time-up is raised.
            t.Switch(TSolvatoPlayerColor.Black);
            // About three seconds are needed, and eight leave slack for a slow machine.
            Assert.True(done.WaitOne(8000));
            Assert.Equal(TSolvatoPlayerColor.Black, started);
            Assert.Equal(TSolvatoPlayerColor.Black, up);
            // Black shows zero after running out, while White's clock never ran and still shows
            // its full two seconds.
            Assert.Equal("00:00", t.TimeLeft(TSolvatoPlayerColor.Black));
            Assert.Equal("00:02", t.TimeLeft(TSolvatoPlayerColor.White));
        }

        [Fact]
        public void MatchTimeIsMinutesAndTimeLeftShowsHoursOnlyWhenSet()
        {
            var t = new TSolvatoTimer();
            // MatchTime is in minutes. 62 minutes prints as 1:02:00 with an hour field, while 5
            // minutes prints as 05:00 with only minutes and seconds.
            t.MatchTime = 62;
            Assert.Equal("1:02:00", t.TimeLeft(TSolvatoPlayerColor.White));
            t.MatchTime = 5;
            Assert.Equal("05:00", t.TimeLeft(TSolvatoPlayerColor.Black));
        }
    }

    public class StringUtilsTests
    {
        [Fact]
        public void PrintAndScanPairsRoundTrip()
        {
            var when = new DateTime(2021, 3, 5, 14, 30, 7);
            // Each StrPrint result can be joined to the others and still read back in order. The
            // values cover a negative int, a byte above 127, a short, a long beyond 32 bits, a
            // string and a DateTime.
            string s = TSolvatoStringUtils.StrPrint(-1) + TSolvatoStringUtils.StrPrint((byte)200) + TSolvatoStringUtils.StrPrint((short)1234)
                + TSolvatoStringUtils.StrPrint(1L << 40) + TSolvatoStringUtils.StrPrint("abc") + TSolvatoStringUtils.StrPrint(when);
            // Each StrScanf call parses from the front of s and removes what it consumed, so the
            // calls must run in the same order as the prints.
            Assert.Equal(-1, TSolvatoStringUtils.StrScanfInt(ref s));
            Assert.Equal(200, TSolvatoStringUtils.StrScanfByte(ref s));
            Assert.Equal(1234, TSolvatoStringUtils.StrScanfWord(ref s));
            Assert.Equal(1L << 40, TSolvatoStringUtils.StrScanfLong(ref s));
            Assert.Equal("abc", TSolvatoStringUtils.StrScanfLengthStr(ref s));
            Assert.Equal(when, TSolvatoStringUtils.StrScanfDateTime(ref s));
            // Nothing is left once every value has been read.
            Assert.Equal("", s);
        }

        [Fact]
        public void ReadCardinalStopsAtNonDigitAndBreakStringSplitsAtSpace()
        {
            string s = "123,x";
            // ReadCardinal takes the leading digits and leaves the rest of s, starting at the
            // first non-digit.
            Assert.Equal(123, TSolvatoStringUtils.ReadCardinal(ref s));
            Assert.Equal(",x", s);
            // With a limit of 16 the split falls at the space before "world", because "hello
            // wonderful" is 15 characters.
            TSolvatoStringUtils.BreakString("hello wonderful world", out string a, out string b, 16);
            Assert.Equal("hello wonderful", a);
            Assert.Equal("world", b);
            // With a limit of 8 only "hello" (5 characters) fits, so the split moves to the first
            // space.
            TSolvatoStringUtils.BreakString("hello wonderful", out a, out b, 8);
            Assert.Equal("hello", a);
            Assert.Equal("wonderful", b);
        }
    }

    public class DiceSetStoreTests
    {
        [Fact]
        public void DiceSetWrittenByFileStoreReadsBack()
        {
            // A GUID file name in the temp folder keeps this run apart from others, and the file
            // is deleted at the end.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sav");
            var store = new TSolvatoDiceSetManagerFile(file);
            var guid = Guid.NewGuid();
            var set = store.CreateDiceSet(new TSolvatoDiceSetInfo { Guid = guid, Description = "club", RandomType = RandomType.MersenneTwister });
            // The SGF dice string is read two digits per roll, giving 3:1 and 5:2 as the first
            // game's rolls.
            set.AddSgfString("3152");
            // After this call the set holds three games in all, as the reread count below expects.
            set.AddDiceSetGame(true, null);
            // Serialize writes the store to the path given to the constructor.
            store.Serialize();

            // A second manager on the same path loads the file through Deserialize.
            var back = new TSolvatoDiceSetManagerFile(file);
            back.Deserialize();
            var info = back.GetDiceSetInfo(guid);
            Assert.Equal("club", info.Description);
            Assert.Equal(RandomType.MersenneTwister, info.RandomType);
            var read = back.GetDiceSetList()[0];
            Assert.Equal(3, read.GameCount);
            Assert.Equal("3:1", read.DiceForGame(0).Dice(0).ToString());
            Assert.Equal("5:2", read.DiceForGame(0).Dice(1).ToString());
            // Game 1 opens with two different dice, and game 2's first roll starts with that
            // opening roll's second die.
            var opening = read.DiceForGame(1).Dice(0);
            Assert.NotEqual(opening.Die1, opening.Die2);
            Assert.Equal(opening.Die2, read.DiceForGame(2).Dice(0).Die1);
            File.Delete(file);
        }
    }
}
