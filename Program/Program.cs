/*
 * Starts the program: builds the Corel for the port given as the first argument, loads the stored
 * dice sets and hands them to the match, and attaches the sound player and the main window. It
 * then restores an unfinished match if one can be read, turns on AutoSave, shows the window
 * modally and stops the net translator once the window closes.
 */
using System;
using System.Windows.Forms;
using Ralvoro.Corel;
using Ralvoro.DiceSet.FileStore;

namespace Ralvoro
{
    public static class Program
    {
        /// <summary>
        /// The optional first argument is the board's port name.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // With no argument the port name is empty, and the main form then lists only the free
            // ports.
            string aPortName = args.Length > 0 ? args[0] : "";
            TSolvatoCorel corel = new TSolvatoCorel(aPortName);
            TSolvatoDiceSetGameFile.DiceSetManager.Deserialize();
            corel.Match.DiceSetManager = TSolvatoDiceSetGameFile.DiceSetManager;
            corel.SoundPlayer = new TSolvatoSoundPlayer();
            corel.MainWindow = new TSolvatoMainForm(corel, aPortName);
            if (corel.CanDeserialize())
            {
                corel.Deserialize(corel.IncomleteFilename);
                corel.MainWindow.FillMatchList();
            }
            corel.AutoSave = true;
            corel.ShowModalMainWindow();
            corel.StopNetTranslator();
        }
    }
}
