/*
 * Drives a match through StartMatch, then GameStart for each game, GameAddMove and GameCancelMove
 * during play, and GameEnd to score it. Each of these steps changes the record, calls Store and
 * only then fires its event, so listeners always find the file up to date. The dice-set cursor
 * FDiceIterator is shared by StartMatch, the dice getters, Serialize and Deserialize. GetSgfString
 * and GetJellyFishString export the games, and LoadMatchFromFile reads back what Store writes.
 */
using System;
using System.IO;
using System.Collections;
using Ralvoro.Types;
using Ralvoro.Interfaces;
using Ralvoro.MatchResults;
using Ralvoro.DiceSet;
using Ralvoro.Timer;
using Ralvoro.FileFormats.Sgf;
using Ralvoro.FileFormats.JellyFish;

namespace Ralvoro.Corel
{
    /// <summary>
    /// The match record: its parameters, the games with their moves and results, the running
    /// score, the dice-set cursor and the match events. Every change is written at once to
    /// TSolvatoConst.GetMatchFileName(guid), so an interrupted match can be restored.
    /// </summary>
    public class TSolvatoMatch : ISolvatoSerializableObject
    {
        private TSolvatoMatchParameters FMatchParameters = new TSolvatoMatchParameters();
        private ArrayList FGames = new ArrayList();
        /// <summary>
        /// Stays the empty iterator until StartMatch or Deserialize replaces it.
        /// </summary>
        private TSolvatoDiceSetIterator FDiceIterator = TSolvatoDiceSetIterator.EmptyIterator;

        public TSolvatoTimer Timer;
        public ISolvatoDiceSetManager DiceSetManager;
        /// <summary>
        /// Set by the main window that shows this match; the clock is redrawn only then.
        /// </summary>
        public bool HasMainWindow;

        public event TSolvatoEvent OnMatchBegin;
        public event TSolvatoEvent OnGameBegin;
        public event TSolvatoEvent OnGameMoveAdd;
        public event TSolvatoEvent OnGameMoveCancel;
        public event TSolvatoEvent OnGameEnd;
        public event TSolvatoEvent OnMatchEnd;

        public TSolvatoMatchParameters MatchParameters { get { return FMatchParameters; } }

        public int GameCount { get { return FGames.Count; } }

        public TSolvatoGame this[int index] { get { return FGames[index] as TSolvatoGame; } }

        public TSolvatoGame CurrentGame
        {
            // The last game is the current one; with no games this is null, so the methods that
            // use CurrentGame need a started game.
            get { return FGames.Count == 0 ? null : FGames[FGames.Count - 1] as TSolvatoGame; }
        }

        public bool IsMatchOver { get { return FMatchParameters.MatchOver; } }

        public string SgfFilename { get { return FMatchParameters.DefaultSgfFileName; } }

        private static void Fire(TSolvatoEvent anEvent)
        {
            if (anEvent != null) anEvent();
        }

        private void Store()
        {
            // The file name comes from the match guid; FileMode.Create truncates it, so the file
            // always holds the whole current state.
            string aFileName = TSolvatoConst.GetMatchFileName(FMatchParameters.MatchGuid.ToString());
            string aPath = Path.GetDirectoryName(aFileName);
            if (!string.IsNullOrEmpty(aPath) && !Directory.Exists(aPath))
                Directory.CreateDirectory(aPath);
            using (BinaryWriter writer = new BinaryWriter(File.Open(aFileName, FileMode.Create, FileAccess.Write)))
                Serialize(writer);
        }

        /// <summary>
        /// Clears games and scores and takes the dice-set cursor for the match; with Manual dice
        /// there is none. FromFile fills a new set with each game's dice from the SGF file.
        /// </summary>
        public void StartMatch()
        {
            FGames.Clear();
            FMatchParameters.White.ClearResuts();
            FMatchParameters.Black.ClearResuts();
            FMatchParameters.MatchOver = false;
            FMatchParameters.IsEmpty = false;
            FDiceIterator = TSolvatoDiceSetIterator.EmptyIterator;
            TSolvatoMatchParameters.TSolvatoDiceSetParameters aDiceSet = FMatchParameters.DiceSet;
            // With Manual dice or no manager the cursor stays empty, and GetCurrentDiceFromSet
            // returns 0.
            if (aDiceSet.DiceSetType != TSolvatoDiceSetType.Manual && DiceSetManager != null)
            {
                // Whether the store already knows the set is checked before the cursor is taken;
                // only a FromFile set that is not yet known is filled from the SGF file.
                bool aKnownSet = DiceSetManager.GetDiceSetInfo(aDiceSet.Guid) != null;
                FDiceIterator = DiceSetManager.GetDiceSetIterator(aDiceSet.Guid, FMatchParameters.MatchGuid, FMatchParameters.IdenticalOpenRoll);
                if (!aKnownSet && aDiceSet.DiceSetType == TSolvatoDiceSetType.FromFile)
                {
                    // Reads the whole file; a missing file makes File.ReadAllText throw.
                    TSgfMatch aSgfMatch = new TSgfMatchParser().Parse(File.ReadAllText(aDiceSet.Filename));
                    for (int i = 0; i < aSgfMatch.GameCount; i++)
                    {
                        // Index 0 is the head of game i, which carries its dice.
                        TSgfValue aDice = SgfDice(aSgfMatch[i][0]);
                        if (aDice != null)
                            FDiceIterator.AddSgfDiceSet(aDice.Value);
                    }
                }
            }
            Store();
            Fire(OnMatchBegin);
        }

        /// <summary>
        /// The dice that TSolvatoGame.ToSgfString appends to the last attribute of a game's head:
        /// MI, or RU in a Crawford game.
        /// </summary>
        private static TSgfValue SgfDice(TSgfMove aHead)
        {
            // RU is checked before MI, so it wins when both carry DICE; a null head gives null.
            foreach (string aName in new string[] { "RU", "MI" })
                if (aHead != null && aHead[aName] != null && aHead[aName]["DICE"] != null)
                    return aHead[aName]["DICE"];
            return null;
        }

        /// <summary>
        /// The Crawford game is the first game after a player reaches one point short of the win.
        /// </summary>
        public void GameStart(string aPosition)
        {
            // Example: with WinCondition 5 and white at 4 points, the game is Crawford; with
            // WinCondition 1 no game ever is.
            bool isCrawford = FMatchParameters.UseCrawfordRule && FMatchParameters.WinCondition > 1
                && (FMatchParameters.Black.Points == FMatchParameters.WinCondition - 1 || FMatchParameters.White.Points == FMatchParameters.WinCondition - 1);
            foreach (TSolvatoGame aGame in FGames)
                isCrawford = isCrawford && !aGame.IsCrawford;
            TSolvatoGame aNewGame = new TSolvatoGame();
            // Game numbers start at 1.
            aNewGame.NewGame((byte)(FGames.Count + 1), aPosition, isCrawford);
            FGames.Add(aNewGame);
            Store();
            Fire(OnGameBegin);
        }

        public void SetPositionString(string aPosition)
        {
            // Restarts the current game from the new position, keeping its number and its Crawford
            // flag.
            CurrentGame.NewGame(CurrentGame.GameNo, aPosition, CurrentGame.IsCrawford);
            Store();
        }

        private void AddMove(TSolvatoMoveBase aMove, string aPosition)
        {
            // The position is stored on the move before the game takes it.
            aMove.PositionString = aPosition;
            CurrentGame.AddMove(aMove);
            Store();
            Fire(OnGameMoveAdd);
        }

        public void GameAddMove(TSolvatoActionType aType, TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds, string aPosition, TSolvatoMove aMove)
        {
            // The factory receives either the move or the cube values (rate, take, beaver) as an
            // object array, as the overload chosen implies.
            AddMove(TSolvatoGameMoveFactory.CreateMove(aType, aPlayerId, aMoveNo, aSeconds, new object[] { aMove }), aPosition);
        }

        public void GameAddMove(TSolvatoActionType aType, TSolvatoPlayerColor aPlayerId, byte aMoveNo, short aSeconds, string aPosition, byte aRateLevel, bool aTake, bool aBeaver)
        {
            AddMove(TSolvatoGameMoveFactory.CreateMove(aType, aPlayerId, aMoveNo, aSeconds, new object[] { aRateLevel, aTake, aBeaver }), aPosition);
        }

        public void GameCancelMove()
        {
            CurrentGame.CancelMove();
            Store();
            Fire(OnGameMoveCancel);
        }

        /// <summary>
        /// Records the result, adds the points to the winner and decides whether the match is
        /// over; returns the board's next state.
        /// </summary>
        public TSolvatoGameState GameEnd(TSolvatoPlayerColor aWinner, byte aRateLevel, int aCheckersLeft, bool isRatePass, TSolvatoGameWinType aWinType)
        {
            TSolvatoGame aGame = CurrentGame;
            aGame.EndGame(aWinner, aRateLevel, aCheckersLeft, isRatePass, aWinType);
            // Read after EndGame, which sets GameResult.
            byte aPoints = aGame.GameResult.WinnerPoints;
            // The end marker is numbered one past the last move.
            aGame.AddMove(new TSolvatoGameEndMove(aWinner, (byte)(aGame.MoveCount + 1), 0, aPoints));
            TSolvatoMatchParameters.TSolvatoPlayerParameters aPlayer =
                aWinner == TSolvatoPlayerColor.White ? FMatchParameters.White : FMatchParameters.Black;
            aPlayer.Points += aPoints;
            aPlayer.GameWins++;
            switch (FMatchParameters.MatchType)
            {
                case TSolvatoMatchWinType.Scores:
                    // Example: with WinCondition 5, a player at 3 points who wins 2 reaches 5 and
                    // the match is over.
                    FMatchParameters.MatchOver = aPlayer.Points >= FMatchParameters.WinCondition;
                    break;
                case TSolvatoMatchWinType.FixedGames:
                    // Example: with WinCondition 3, the match is over once the third game ends.
                    FMatchParameters.MatchOver = FGames.Count >= FMatchParameters.WinCondition;
                    break;
                default:
                    // Any other match type, such as a money game, ends after each game.
                    FMatchParameters.MatchOver = true;
                    break;
            }
            Store();
            Fire(OnGameEnd);
            // OnGameEnd always fires, and OnMatchEnd follows it only when the match is over.
            if (IsMatchOver)
            {
                Fire(OnMatchEnd);
                return TSolvatoGameState.gsMatchOver;
            }
            return TSolvatoGameState.gsStartBoard;
        }

        public TSolvatoGameResult[] MatchProtokol()
        {
            ArrayList aResults = new ArrayList();
            foreach (TSolvatoGame aGame in FGames)
                if (aGame.GameResult != null) aResults.Add(aGame.GameResult);
            return (TSolvatoGameResult[])aResults.ToArray(typeof(TSolvatoGameResult));
        }

        /// <summary>
        /// Moves the dice-set cursor to the next game.
        /// </summary>
        public void NextDiceSet()
        {
            FDiceIterator.NextGame();
        }

        /// <summary>
        /// The roll at the cursor as Die1*10+Die2, or 0 without a dice set.
        /// </summary>
        public int GetCurrentDiceFromSet()
        {
            TSolvatoDice aDice = FDiceIterator.GetDice();
            // Example: a roll of 6 and 3 gives 63.
            return aDice == null ? 0 : aDice.ToInt32();
        }

        /// <summary>
        /// Moves the cursor on and gives the roll then at it.
        /// </summary>
        public int GetNextDiceFromSet()
        {
            // The value GetDiceAndMoveNext returns is not used; the roll given is the one at the
            // new position.
            FDiceIterator.GetDiceAndMoveNext();
            return GetCurrentDiceFromSet();
        }

        /// <summary>
        /// Takes the cursor again from the dice-set store, at the position read with the match.
        /// </summary>
        public void RestoreDiceSet(Guid aMatchGuid)
        {
            if (DiceSetManager == null || FMatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.Manual) return;
            // The iterator just read is passed in so that its position carries over into the new
            // cursor.
            FDiceIterator = DiceSetManager.GetDiceSetIterator(FMatchParameters.DiceSet.Guid, aMatchGuid, FMatchParameters.IdenticalOpenRoll, FDiceIterator);
        }

        public bool LoadMatchFromFile(string aFileName)
        {
            // Returns false only for a missing file; read errors propagate to the caller.
            if (!File.Exists(aFileName)) return false;
            using (BinaryReader reader = new BinaryReader(File.Open(aFileName, FileMode.Open, FileAccess.Read)))
                Deserialize(reader);
            return true;
        }

        private string GetSgfHead(TSolvatoGame aGame)
        {
            // A head is built for each game; its game number goes in MI.
            return string.Format(";FF[4]GM[6]CA[UTF-8]AP[Ralvoro]EV[{0}]DT[{1}]PW[{2}]PB[{3}]MI[length:{4}][game:{5}]",
                FMatchParameters.Event, FMatchParameters.StartDateTime, FMatchParameters.White.Name,
                FMatchParameters.Black.Name, FMatchParameters.WinCondition, aGame.GameNo);
        }

        public string GetSgfString()
        {
            string aResult = "";
            foreach (TSolvatoGame aGame in FGames)
                aResult += aGame.ToSgfString(GetSgfHead(aGame)) + "\n";
            return aResult;
        }

        public string GetJellyFishString()
        {
            MatchWriter aWriter = new MatchWriter(FMatchParameters.WinCondition, FMatchParameters.White.Name, FMatchParameters.Black.Name);
            foreach (TSolvatoGame aGame in FGames)
            {
                aWriter.NewGame(aGame.GameNo);
                for (int m = 0; m < aGame.MoveCount; m++)
                {
                    TSolvatoMoveBase aMove = aGame[m];
                    bool isWhite = aMove.PlayerId == TSolvatoPlayerColor.White;
                    // Doubles and game ends have their own writer calls; every other move is
                    // written as its JellyFish text.
                    if (aMove is TSolvatoDoubleMove)
                        aWriter.AddDouble(isWhite, (aMove as TSolvatoDoubleMove).RateLevel, (aMove as TSolvatoDoubleMove).Take);
                    else if (aMove is TSolvatoGameEndMove)
                        aWriter.FinishGame(isWhite, (aMove as TSolvatoGameEndMove).RateLevel);
                    else
                        aWriter.AddMove(isWhite, aMove.ToJFString());
                }
            }
            return aWriter.ToString();
        }

        public void SaveSgfMatch(string aFileName)
        {
            File.WriteAllText(aFileName, GetSgfString());
        }

        public void SaveJellyFish(string aFileName)
        {
            File.WriteAllText(aFileName, GetJellyFishString());
        }

        /// <summary>
        /// Parameters, games, then the dice-set cursor position.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            // The order must match Deserialize: parameters, the game count, the games, then the
            // cursor.
            FMatchParameters.Serialize(writer);
            writer.Write(FGames.Count);
            foreach (TSolvatoGame aGame in FGames)
                aGame.Serialize(writer);
            FDiceIterator.Serialize(writer);
        }

        public void Deserialize(BinaryReader reader)
        {
            FMatchParameters.Deserialize(reader);
            int aCount = reader.ReadInt32();
            FGames.Clear();
            for (int i = 0; i < aCount; i++)
            {
                TSolvatoGame aGame = new TSolvatoGame();
                aGame.Deserialize(reader);
                FGames.Add(aGame);
            }
            // The empty iterator only carries the stored position; RestoreDiceSet then replaces it
            // unless the dice are Manual or there is no manager.
            FDiceIterator = TSolvatoDiceSetIterator.EmptyIterator;
            FDiceIterator.Deserialize(reader);
            RestoreDiceSet(FMatchParameters.MatchGuid);
        }
    }
}
