/*
 * Tests the real main window, the new match dialog, the board painter and the sound player. For
 * each test the fixture switches the working directory to a fresh temp folder. Private controls
 * are reached by reflection, dialogs are filled in and confirmed in code, and message boxes are
 * closed by a timer. Play goes through a board driver that presses the players' buttons and moves
 * checkers. The sound test reads what the sound player sends over a pseudo-terminal pair.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ralvoro.Corel;
using Ralvoro.DiceSet.FileStore;
using Ralvoro.Types;
using WindowSkin;
using Xunit;

namespace Ralvoro.Tests
{
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Each test gets a unique folder, so files the program writes don't mix with other runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "window-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Environment.CurrentDirectory;

        /// <summary>
        /// The test runs with the folder as its working directory, and Dispose switches back.
        /// </summary>
        public MainWindowTests() { Directory.CreateDirectory(dir); Environment.CurrentDirectory = dir; }
        public void Dispose() { Environment.CurrentDirectory = oldDir; }

        /// <summary>
        /// Reads a non-public instance field by name. If the name doesn't match a field exactly,
        /// GetField returns null and the call fails.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void CancelledMoveLeavesTheMoveListAsItWasAndAFinishedGameIsListed()
        {
            var corel = new TSolvatoCorel("");
            var window = new TSolvatoMainForm(corel, "");
            corel.MainWindow = window;
            var p = corel.Match.MatchParameters;
            p.New();
            p.WinCondition = 3;
            // With manual dice, the rolls come from the die buttons the driver presses.
            p.DiceSet.DiceSetType = TSolvatoDiceSetType.Manual;
            corel.NewMatch();
            var moves = Field<StringList>(window, "lstMoves");
            var games = Field<ObjectListView>(window, "lstGames");
            var b = new BoardDriver(corel);
            // White's OK starts the first game, which is listed at once.
            b.White(TSolvatoButtons.Ok);
            Assert.Equal(1, games.ObjectCount);
            // Black enters a 4 and a 2. The driver's indices 17, 19 and 21 show up as points 8, 6
            // and 4 in the move text, 25 minus the index.
            b.Black(TSolvatoButtons.Die4);
            b.Black(TSolvatoButtons.Die2);
            b.MoveChecker(17, 21); b.MoveChecker(19, 21);
            b.Black(TSolvatoButtons.Ok);
            // The entry holds the move number, the side, the dice in ascending order here, and the
            // two sub-moves.
            Assert.Equal(new[] { "01:B(2,4) 8/4;6/4" }, new[] { moves.Items[0] });
            // White's Clear undoes Black's confirmed move and removes its entry.
            b.White(TSolvatoButtons.Clear);
            Assert.Empty(moves.Items);
            // Black confirms again, and the move is listed once, not twice.
            b.Black(TSolvatoButtons.Ok);
            Assert.Single(moves.Items);
            // White passes and Black's OK ends the game. The games list still holds one object:
            // the match's first game, which now has a result.
            b.White(TSolvatoButtons.Pass);
            b.Black(TSolvatoButtons.Ok);
            Assert.Equal(1, games.ObjectCount);
            Assert.Same(corel.Match[0], games[0]);
            Assert.NotNull(corel.Match[0].GameResult);
            Assert.Equal(2, moves.Items.Count);
        }

        /// <summary>The New match dialog's OK with the dice row at aDice, the SGF file box and the common dice guid box filled in.</summary>
        static DialogResult DialogOk(TSolvatoMatchParameters aParameters, int aDice, string aFile, string aGuid)
        {
            using (var dialog = new TSolvatoMatchDialog(aParameters))
            {
                // Show returns at once, so the test can fill the controls and click OK itself.
                // ShowDialog would not return until the dialog closed.
                dialog.Show();
                Field<SelectBox>(dialog, "cmbDiceSet").SelectedIndex = aDice;
                Field<WindowSkin.TextBox>(dialog, "txtDiceFile").Text = aFile;
                Field<WindowSkin.TextBox>(dialog, "txtDiceGuid").Text = aGuid;
                dialog.AcceptButton.PerformClick();
                return dialog.DialogResult;
            }
        }

        [Fact]
        public void DialogOkWithAMissingDiceFileOrABadGuidSaysSoAndLeavesTheParameters()
        {
            var p = new TSolvatoMatchParameters();
            p.New();
            Guid before = p.MatchGuid;
            int messages = 0;
            // A validation failure opens a modal message box. Every 50 ms this timer closes each
            // one it finds and counts it, so the dialog call can return.
            using (var closer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                closer.Tick += (s, e) =>
                {
                    // OpenForms is copied first, because closing a form changes the collection
                    // during the loop.
                    foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                        if (f is WindowSkin.MessageBox) { messages++; f.Close(); }
                };
                closer.Start();
                // Dice row 3 with an empty file box and row 2 with an unreadable GUID must each be
                // refused with one message.
                Assert.NotEqual(DialogResult.OK, DialogOk(p, 3, "", ""));
                Assert.NotEqual(DialogResult.OK, DialogOk(p, 2, "", "not a guid"));
            }
            Assert.Equal(2, messages);
            // A refused dialog leaves the match GUID and the Generate dice type set by New
            // unchanged.
            Assert.Equal(before, p.MatchGuid);
            Assert.Equal(TSolvatoDiceSetType.Generate, p.DiceSet.DiceSetType);
        }

        [Fact]
        public void CommonDiceGuidGivesTheSecondMatchTheFirstMatchsRolls()
        {
            var rolls = new int[2][];
            Guid first = Guid.Empty;
            for (int m = 0; m < 2; m++)
            {
                var corel = new TSolvatoCorel("");
                // Both matches use the manager held in the same static member.
                corel.Match.DiceSetManager = TSolvatoDiceSetGameFile.DiceSetManager;
                // The first match leaves the GUID box empty, and the second enters the first
                // match's GUID.
                Assert.Equal(DialogResult.OK, DialogOk(corel.Match.MatchParameters, 2, "", m == 0 ? "" : first.ToString()));
                corel.NewMatch();
                if (m == 0) first = corel.Match.MatchParameters.MatchGuid;
                new BoardDriver(corel).White(TSolvatoButtons.Ok);
                // The current roll and the next two from the set are compared between the two
                // matches.
                rolls[m] = new[] { corel.Match.GetCurrentDiceFromSet(), corel.Match.GetNextDiceFromSet(), corel.Match.GetNextDiceFromSet() };
            }
            Assert.Equal(rolls[0], rolls[1]);
        }

        [Fact]
        public void PainterDrawsEachCheckerInItsColourAtItsPoint()
        {
            var board = new TSolvatoBoard(new TSolvatoStateList());
            // At match begin the board holds the position the pixel samples below rely on.
            board.GameState = TSolvatoGameState.gsMatchBegin;
            // Left and Top shift the drawing inside the bitmap. CheckerCenter must include that
            // shift, since its points index the bitmap directly.
            var painter = new TSolvatoFormPainter(board) { Left = 4, Top = 2 };
            using (var bitmap = new Bitmap(520, 430))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    painter.BeginDraw(g);
                    painter.DrawBoard();
                    painter.EndDraw();
                }
                // Point 1 slot 1 should hold a black checker, point 24 slot 0 a white one, and
                // point 2 slot 0 nothing.
                Point black = painter.CheckerCenter(1, 1), white = painter.CheckerCenter(24, 0), empty = painter.CheckerCenter(2, 0);
                // Pixel (16,16) of each checker image is compared with the bitmap at that
                // checker's centre.
                Assert.Equal(((Bitmap)painter.GetBlackChecker).GetPixel(16, 16), bitmap.GetPixel(black.X, black.Y));
                Assert.Equal(((Bitmap)painter.GetWhiteChecker).GetPixel(16, 16), bitmap.GetPixel(white.X, white.Y));
                Assert.NotEqual(bitmap.GetPixel(black.X, black.Y), bitmap.GetPixel(empty.X, empty.Y));
                Assert.NotEqual(bitmap.GetPixel(white.X, white.Y), bitmap.GetPixel(empty.X, empty.Y));
                // No black checker is expected in slot 2 of point 1.
                Point third = painter.CheckerCenter(1, 2);
                Assert.NotEqual(bitmap.GetPixel(black.X, black.Y), bitmap.GetPixel(third.X, third.Y));
            }
        }

        [Fact]
        public void SoundPlayerBeepsTheGivenPlayersBoard()
        {
            using (var pty = new PtyPair())
            {
                var manager = new TSolvatoComManager();
                manager.OnReceiveDatagram += dg => { };
                manager.PortName = pty.Link;
                Assert.True(manager.Connect());
                var player = new TSolvatoSoundPlayer();
                player.SetComManager(manager);
                // TSolvatoSound.None sends nothing, so the first read holds only the Move frames.
                player.Play(TSolvatoSound.None, TSolvatoPlayerColor.White);
                player.Play(TSolvatoSound.Move, TSolvatoPlayerColor.White);
                // Each sound sends two lines, each framed by STX and ETX and ended by a newline.
                // The lines are "B2+" then "B2-" for White.
                Assert.Equal("\u0002B2+\u0003\n\u0002B2-\u0003\n", pty.ReadAvailable());
                // Black uses the number 1 in place of 2.
                player.Play(TSolvatoSound.Double, TSolvatoPlayerColor.Black);
                Assert.Equal("\u0002B1+\u0003\n\u0002B1-\u0003\n", pty.ReadAvailable());
                manager.Disconnect();
            }
        }
    }
}
