/*
 * The three static arrays map combo indexes to enum values. The constructor finds each current
 * value's index with Array.IndexOf, and Apply maps the selection back, treating no selection as
 * the first entry. Row lays out a label beside a control and moves FRow down by 30 px, and the OK
 * and Cancel buttons go below the last row.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralvoro.Types;
using WindowSkin;

namespace Ralvoro
{
    /// <summary>
    /// New match: the players, the match type and length, the rules, the dice, the clocks and the
    /// Crawford rule. OK starts from MatchParameters.New() and writes the choices over it; with no
    /// SGF file for "From SGF file", or a common dice set guid that doesn't parse, it says so and
    /// the dialog stays open.
    /// </summary>
    public class TSolvatoMatchDialog : Form
    {
        /// <summary>
        /// The order of each array must match the order of the item texts added in the constructor,
        /// for example Scores, Fixed games, Money game.
        /// </summary>
        private static readonly TSolvatoMatchWinType[] MatchTypes = { TSolvatoMatchWinType.Scores, TSolvatoMatchWinType.FixedGames, TSolvatoMatchWinType.MoneyGame };
        private static readonly RulesType[] Rules = { RulesType.Backgammon, RulesType.RussianBackgammon };
        private static readonly TSolvatoDiceSetType[] DiceSetTypes = { TSolvatoDiceSetType.Manual, TSolvatoDiceSetType.Generate, TSolvatoDiceSetType.CommonDice, TSolvatoDiceSetType.FromFile };

        private readonly TSolvatoMatchParameters FParameters;
        private readonly WindowSkin.TextBox txtWhite = new WindowSkin.TextBox();
        private readonly WindowSkin.TextBox txtBlack = new WindowSkin.TextBox();
        private readonly SelectBox cmbMatchType = new SelectBox();
        /// <summary>
        /// 1..99 fits the byte that WinCondition is stored in.
        /// </summary>
        private readonly IntegerBox intWinCondition = new IntegerBox { MinimumValue = 1, MaximumValue = 99 };
        private readonly SelectBox cmbRules = new SelectBox();
        private readonly SelectBox cmbDiceSet = new SelectBox();
        private readonly WindowSkin.TextBox txtDiceFile = new WindowSkin.TextBox();
        private readonly WindowSkin.TextBox txtDiceGuid = new WindowSkin.TextBox();
        /// <summary>
        /// 0..600 fits the short that MatchTime and MoveTime are stored in.
        /// </summary>
        private readonly IntegerBox intMatchTime = new IntegerBox { MinimumValue = 0, MaximumValue = 600 };
        private readonly IntegerBox intMoveTime = new IntegerBox { MinimumValue = 0, MaximumValue = 600 };
        private readonly WindowSkin.CheckBox chkCrawford = new WindowSkin.CheckBox();
        /// <summary>
        /// Top of the next row; after the 11 rows it is 358, so the buttons sit at 368.
        /// </summary>
        private int FRow = 28;

        public TSolvatoMatchDialog(TSolvatoMatchParameters aParameters)
        {
            FParameters = aParameters;
            Text = "New match";
            ClientSize = new Size(340, 400);
            StartPosition = FormStartPosition.CenterParent;
            txtWhite.Text = aParameters.White.Name;
            txtBlack.Text = aParameters.Black.Name;
            cmbMatchType.Items.AddRange(new object[] { "Scores", "Fixed games", "Money game" });
            // IndexOf gives -1 for a value not in the array, which leaves the box with no
            // selection.
            cmbMatchType.SelectedIndex = Array.IndexOf(MatchTypes, aParameters.MatchType);
            // A stored value below 1 is raised to 1, the box's minimum.
            intWinCondition.Value = Math.Max((int)aParameters.WinCondition, 1);
            cmbRules.Items.AddRange(new object[] { "Backgammon", "Long backgammon" });
            cmbRules.SelectedIndex = Array.IndexOf(Rules, aParameters.RulesType);
            cmbDiceSet.Items.AddRange(new object[] { "Dice on the board", "Generated", "Common dice", "From SGF file" });
            cmbDiceSet.SelectedIndex = Array.IndexOf(DiceSetTypes, aParameters.DiceSet.DiceSetType);
            txtDiceFile.Text = aParameters.DiceSet.Filename;
            // The guid box is filled only for common dice whose set guid differs from the match's
            // own guid; otherwise it stays empty.
            if (aParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.CommonDice && aParameters.DiceSet.Guid != aParameters.MatchGuid)
                txtDiceGuid.Text = aParameters.DiceSet.Guid.ToString();
            intMatchTime.Value = aParameters.MatchTime;
            intMoveTime.Value = aParameters.MoveTime;
            chkCrawford.Text = "Crawford rule";
            chkCrawford.Checked = aParameters.UseCrawfordRule;

            Row("White", txtWhite);
            Row("Black", txtBlack);
            Row("Match type", cmbMatchType);
            Row("Points / games", intWinCondition);
            Row("Rules", cmbRules);
            Row("Dice", cmbDiceSet);
            Row("Dice SGF file", txtDiceFile);
            Row("Common dice guid", txtDiceGuid);
            Row("Match time, min", intMatchTime);
            Row("Move time, s", intMoveTime);
            Row("", chkCrawford);
            WindowSkin.Button ok = new WindowSkin.Button { Text = "OK" };
            // OK carries no DialogResult, so the dialog closes only when Apply sets one; an early
            // return from Apply keeps it open.
            ok.Click += (s, e) => Apply();
            ok.SetBounds(70, FRow + 10, 90, 26);
            WindowSkin.Button cancel = new WindowSkin.Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cancel.SetBounds(180, FRow + 10, 90, 26);
            Controls.Add(ok);
            Controls.Add(cancel);
            // Enter runs Apply and Escape closes the dialog with Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(new Border { Sizeable = false, MinimizedBox = false });
        }

        private void Row(string aLabel, Control aControl)
        {
            Controls.Add(new Label { Text = aLabel, Bounds = new Rectangle(12, FRow + 2, 120, 18) });
            aControl.SetBounds(140, FRow, 185, 21);
            Controls.Add(aControl);
            FRow += 30;
        }

        private void Apply()
        {
            // The dice type is checked before anything is written, so a failed check leaves
            // FParameters unchanged.
            TSolvatoDiceSetType aDiceSetType = DiceSetTypes[Math.Max(cmbDiceSet.SelectedIndex, 0)];
            Guid aCommonGuid = Guid.Empty;
            if (aDiceSetType == TSolvatoDiceSetType.FromFile && !File.Exists(txtDiceFile.Text))
            {
                WindowSkin.MessageBox.Show("No SGF file \"" + txtDiceFile.Text + "\" to take the dice from.");
                return;
            }
            // An empty guid text is accepted; aCommonGuid then stays Empty and the set guid is not
            // overwritten.
            if (aDiceSetType == TSolvatoDiceSetType.CommonDice && txtDiceGuid.Text.Trim() != "" && !Guid.TryParse(txtDiceGuid.Text.Trim(), out aCommonGuid))
            {
                WindowSkin.MessageBox.Show("\"" + txtDiceGuid.Text + "\" is not a match guid.");
                return;
            }
            // New() resets the parameters first; any field not written below keeps the value New()
            // gives it.
            FParameters.New();
            FParameters.White.Name = txtWhite.Text;
            FParameters.Black.Name = txtBlack.Text;
            FParameters.MatchType = MatchTypes[Math.Max(cmbMatchType.SelectedIndex, 0)];
            FParameters.WinCondition = (byte)intWinCondition.Value;
            FParameters.RulesType = Rules[Math.Max(cmbRules.SelectedIndex, 0)];
            FParameters.DiceSet.DiceSetType = aDiceSetType;
            FParameters.DiceSet.Filename = txtDiceFile.Text;
            if (aCommonGuid != Guid.Empty)
                FParameters.DiceSet.Guid = aCommonGuid;
            FParameters.MatchTime = (short)intMatchTime.Value;
            FParameters.MoveTime = (short)intMoveTime.Value;
            FParameters.UseCrawfordRule = chkCrawford.Checked;
            // Setting DialogResult on a modal form closes it, and ShowDialog then returns OK.
            DialogResult = DialogResult.OK;
        }
    }
}
