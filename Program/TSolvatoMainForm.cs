/*
 * Lays out a fixed-size window: the board panel, the clocks, the state line and the datagram log
 * on the left, the games and moves lists in the middle, and the command controls on the right,
 * where each button lambda calls one Corel method. The Corel sets Match and calls the
 * ISolvatoMainForm members, which pass their work through UI so that controls are touched only on
 * the UI thread. The panel paints FDisplayBoard through FPainter and rings the last move, and a
 * board change only invalidates the panel. FillMatchList and FillGameList rebuild their lists from
 * FMatch each time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralvoro.Corel;
using Ralvoro.MatchResults;
using Ralvoro.SerialPortList;
using Ralvoro.Types;
using WindowSkin;

namespace Ralvoro
{
    /// <summary>
    /// The main window: the board, the games of the match, the moves of the current game, the
    /// datagram log, both clocks, and one control for each command of the Corel. Calls from the
    /// serial and timer threads are passed to the UI thread.
    /// </summary>
    public class TSolvatoMainForm : Form, ISolvatoMainForm
    {
        private readonly TSolvatoCorel FCorel;
        private TSolvatoMatch FMatch;
        /// <summary>
        /// The board this window shows, exposed as DisplayBoard; each OnBoardChange it raises
        /// causes a repaint of the panel.
        /// </summary>
        private readonly TSolvatoBoard FDisplayBoard = new TSolvatoBoard(new TSolvatoStateList());
        private readonly TSolvatoFormPainter FPainter;
        private readonly Panel pnlBoard = new Panel();
        private readonly ObjectListView lstGames = new ObjectListView();
        private readonly StringList lstMoves = new StringList();
        private readonly StringList lstLog = new StringList();
        private readonly SelectBox cmbPort = new SelectBox();
        private readonly WindowSkin.TextBox txtRestore = new WindowSkin.TextBox();
        private readonly WindowSkin.TextBox txtHost = new WindowSkin.TextBox();
        private readonly WindowSkin.TextBox txtLogin = new WindowSkin.TextBox();
        private readonly WindowSkin.TextBox txtPassword = new WindowSkin.TextBox();
        private readonly WindowSkin.CheckBox chkAutoSave = new WindowSkin.CheckBox();
        private readonly Label lblState = new Label();
        private readonly Label lblClocks = new Label();

        public TSolvatoMainForm(TSolvatoCorel aCorel, string aPortName)
        {
            FCorel = aCorel;
            FPainter = new TSolvatoFormPainter(FDisplayBoard);
            // Offsets the drawing 4 px inside the panel; Top stays 0.
            FPainter.Left = 4;
            FDisplayBoard.OnBoardChange += OnDisplayBoardChanged;
            Text = "Ralvoro";
            ClientSize = new Size(1010, 640);
            StartPosition = FormStartPosition.CenterScreen;

            pnlBoard.BackColor = Palette.BackColor;
            pnlBoard.Paint += PaintBoard;
            Place(pnlBoard, 10, 28, 520, 430);
            Place(lblClocks, 10, 462, 520, 20);
            Place(lblState, 10, 482, 520, 20);
            Place(lstLog, 10, 504, 520, 126);

            lstGames.Columns.Add(new ObjectListViewColumn { Name = "GameNo", Text = "Game", Width = 50 });
            // ConvertValueString makes the list ask GameResultString for the text of this column.
            lstGames.Columns.Add(new ObjectListViewColumn { Name = "GameResult", Text = "Result", Width = 100, ConvertValueString = true });
            lstGames.Columns.Add(new ObjectListViewColumn { Name = "MoveCount", Text = "Moves", Width = 50 });
            lstGames.GetCellString += GameResultString;
            Place(lstGames, 540, 28, 220, 200);
            Place(lstMoves, 540, 234, 220, 396);

            int y = 28;
            Place(new Label { Text = "Port" }, 770, y, 230, 16);
            cmbPort.DropDownStyle = ComboBoxStyle.DropDown;
            // A port given on the command line is listed first, even when it is not among the free
            // ports.
            if (aPortName != "") cmbPort.Items.Add(aPortName);
            cmbPort.Items.AddRange(TSolvatoSerialPortList.GetFreeSerialPortList());
            cmbPort.Text = aPortName;
            // y is advanced inside each call, so each control sits below the previous one; for
            // example the label is at 28, the box at 46 and Listen at 72.
            Place(cmbPort, 770, y += 18, 230, 21);
            // The combo text is read at click time, so a port name typed into the DropDown box is
            // used as well.
            Command("Listen", 770, y += 26, (s, e) => FCorel.StartListenCom(cmbPort.Text));
            Command("Stop", 890, y, (s, e) => FCorel.StopListenCom());
            Command("New match", 770, y += 34, (s, e) => NewMatch());
            Command("Save as", 890, y, (s, e) => SaveAs());
            Place(new Label { Text = "Match guid" }, 770, y += 40, 230, 16);
            Place(txtRestore, 770, y += 18, 230, 20);
            Command("Restore", 770, y += 26, (s, e) => Restore());
            Place(new Label { Text = "Upload host, login, password" }, 770, y += 40, 230, 16);
            txtHost.Text = "http://127.0.0.1:8080";
            Place(txtHost, 770, y += 18, 230, 20);
            Place(txtLogin, 770, y += 24, 230, 20);
            txtPassword.PasswordChar = '*';
            Place(txtPassword, 770, y += 24, 230, 20);
            Command("Upload", 770, y += 26, (s, e) => FCorel.SetNetTranslator(txtHost.Text, txtLogin.Text, txtPassword.Text));
            chkAutoSave.Text = "AutoSave";
            chkAutoSave.Checked = true;
            // The box starts checked, matching the AutoSave that Program turns on.
            chkAutoSave.CheckedChanged += (s, e) => FCorel.AutoSave = chkAutoSave.Checked;
            Place(chkAutoSave, 770, y += 40, 230, 20);

            Controls.Add(new Border { Sizeable = false });
            // State changes can arrive from other threads, so ShowState is passed through UI.
            FCorel.OnCorelStateChange += () => UI(ShowState);
            ShowState();
        }

        private void Place(Control aControl, int x, int y, int width, int height)
        {
            aControl.SetBounds(x, y, width, height);
            Controls.Add(aControl);
        }

        private void Command(string aText, int x, int y, EventHandler aClick)
        {
            WindowSkin.Button button = new WindowSkin.Button { Text = aText };
            button.Click += aClick;
            Place(button, x, y, 110, 26);
        }

        /// <summary>
        /// BeginInvoke only queues the action, so a caller on another thread does not wait for it
        /// to run.
        /// </summary>
        private void UI(Action anAction)
        {
            if (InvokeRequired) BeginInvoke(anAction);
            else anAction();
        }

        private string GameResultString(object aValue, int aColumnIndex)
        {
            TSolvatoGameResult result = aValue as TSolvatoGameResult;
            // A game without a result yet shows as "playing"; a finished one shows the winner's
            // colour string and then "+points".
            if (result == null) return "playing";
            return string.Format("{0} +{1}", TSolvatoPlayerColorUtils.GetPlayerColorString(result.Winner), result.WinnerPoints);
        }

        private void PaintBoard(object sender, PaintEventArgs e)
        {
            FPainter.BeginDraw(e.Graphics);
            FPainter.DrawBoard();
            TSolvatoGame game = FMatch == null ? null : FMatch.CurrentGame;
            // Markers are drawn only when the last entry of the current game is an ordinary move,
            // not a double or a game end.
            if (game != null && game.MoveCount > 0 && game[game.MoveCount - 1] is TSolvatoMoveMove)
                FPainter.DrawMarkers((TSolvatoMoveMove)game[game.MoveCount - 1], FMatch.MatchParameters.RulesType);
            FPainter.EndDraw();
        }

        private void ShowState()
        {
            lblState.Text = string.Format("{0}   port {1} {2}   match {3}", FCorel.CorelState, FCorel.ComPort,
                FCorel.IsListeningPort ? "listening" : "closed", FMatch == null ? "" : FMatch.MatchParameters.MatchGuid.ToString());
        }

        private void NewMatch()
        {
            // On OK the dialog has already written the choices into FMatch.MatchParameters before
            // FCorel.NewMatch is called.
            using (TSolvatoMatchDialog dialog = new TSolvatoMatchDialog(FMatch.MatchParameters))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    FCorel.NewMatch();
            }
        }

        private void SaveAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "SGF (*.sgf)|*.sgf|Match (*.solvato)|*.solvato|JellyFish (*.mat)|*.mat";
                dialog.FileName = FMatch.SgfFilename;
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                // The format is chosen by extension alone; anything other than .sgf or .solvato,
                // including no extension, is saved as JellyFish.
                string ext = Path.GetExtension(dialog.FileName).ToLower();
                FCorel.SaveMatch(dialog.FileName, ext == ".sgf" ? FileFormat.SGF : ext == ".solvato" ? FileFormat.SOLVATO : FileFormat.JellyFish);
            }
        }

        private void Restore()
        {
            // The trimmed text is passed on; the state line is refreshed whether or not the
            // restore succeeds.
            if (!FCorel.RestoreMatch(txtRestore.Text.Trim()))
                WindowSkin.MessageBox.Show("No stored match with that guid.");
            ShowState();
        }

        #region ISolvatoMainForm

        public TSolvatoMatch Match
        {
            get { return FMatch; }
            set
            {
                FMatch = value;
                // Setting null leaves the previously shown match's flag as it was.
                if (FMatch != null) FMatch.HasMainWindow = true;
            }
        }

        public TSolvatoBoard DisplayBoard { get { return FDisplayBoard; } }

        public void DoOnGameBegin() { UI(FillLists); }
        /// <summary>
        /// Adding or cancelling a move refreshes only the moves list; the begin and end events
        /// rebuild both lists.
        /// </summary>
        public void DoOnGameMoveAdd() { UI(FillGameList); }
        public void DoOnGameMoveCancel() { UI(FillGameList); }
        public void DoOnGameEnd() { UI(FillLists); }
        public void DoOnMatchBegin() { UI(FillLists); }
        public void DoOnMatchEnd() { UI(FillLists); }

        private void FillLists()
        {
            FillMatchList();
            FillGameList();
        }

        public void FillMatchList()
        {
            // The rows are the game objects themselves, and the columns read their GameNo,
            // GameResult and MoveCount.
            lstGames.Clear();
            for (int i = 0; i < FMatch.GameCount; i++)
                lstGames.Add(FMatch[i]);
            lstGames.Invalidate();
            // The current match guid is placed in the restore box, where it can be copied or
            // reused.
            txtRestore.Text = FMatch.MatchParameters.MatchGuid.ToString();
            ShowState();
        }

        private void FillGameList()
        {
            ClearGameList();
            TSolvatoGame game = FMatch.CurrentGame;
            for (int i = 0; game != null && i < game.MoveCount; i++)
                lstMoves.Items.Add(game[i].ToString());
            // Selects the last move; an empty list gives -1, which means no selection.
            lstMoves.SelectedIndex = lstMoves.Items.Count - 1;
            lstMoves.Invalidate();
            lstGames.Invalidate();
        }

        public void ClearGameList()
        {
            lstMoves.Items.Clear();
            lstMoves.SelectedIndex = -1;
            lstMoves.Invalidate();
        }

        public void OnDisplayBoardChanged()
        {
            UI(pnlBoard.Invalidate);
        }

        public void OnDatagramRecieved(TSolvatoDatagram dg)
        {
            // Datagrams of type PM are marked "<-" and all others "->"; the \x02 and \x03 framing
            // characters are trimmed from both ends before the text is handed to the UI thread.
            string text = (dg is TSolvatoDatagramPM ? "<- " : "-> ") + dg.ToString().Trim('\x02', '\x03');
            UI(() =>
            {
                lstLog.Items.Add(text);
                // The log keeps at most 200 lines, dropping the oldest first.
                if (lstLog.Items.Count > 200) lstLog.Items.RemoveAt(0);
                lstLog.SelectedIndex = lstLog.Items.Count - 1;
                lstLog.Invalidate();
            });
        }

        public bool ShowModal()
        {
            // Returns true only when the window is closed with DialogResult.OK.
            return ShowDialog() == DialogResult.OK;
        }

        public void UpdateTimers()
        {
            // Both times are read when the queued action runs on the UI thread, not when
            // UpdateTimers is called.
            UI(() => lblClocks.Text = string.Format("Black {0}   White {1}",
                FMatch.Timer.TimeLeft(TSolvatoPlayerColor.Black), FMatch.Timer.TimeLeft(TSolvatoPlayerColor.White)));
        }

        #endregion
    }
}
