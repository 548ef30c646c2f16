/*
 * Runs a message-driven state machine for a two-player, backgammon-style game (pips, bar, doubling
 * die, gammons, beavers). PostMessage turns a button press into an internal message.
 * ProcessMessage first handles three messages the same way in any state: status text, loss on time
 * and pause. Everything else is dispatched on FBoard.GameState and the message, updating the
 * board, both player panels, the match record, the clock and the sound to play. The board is owned
 * here and is the only thing serialized. The match is supplied from outside through Match and must
 * be set before any message is posted, because nearly every branch dereferences it.
 */
using System;
using Ralvoro.Types;
using Ralvoro.DiceSet;
using Ralvoro.Interfaces;
using Ralvoro.Random;

namespace Ralvoro.Corel
{
    public class TSolvatoBoardAutomat : ISolvatoSerializableObject
    {
        /// <summary>
        /// Created once in the constructor and never replaced. Board exposes this same live
        /// instance, and Serialize/Deserialize write and read only this object.
        /// </summary>
        private TSolvatoBoard FBoard;

        /// <summary>
        /// Every turn handover inside ProcessMessage goes through this method, so the board and the
        /// match clock stay in step. The board must swap first, because Timer.Switch reads the
        /// ActivePlayerId the swap has just changed. Branches that assign ActivePlayerId directly
        /// call Timer.Switch themselves, or leave the clock alone.
        /// </summary>
        private void ChangeCurrentPlayer()
        {
            FBoard.ChangeCurrentPlayer();

            FMatch.Timer.Switch(FBoard.ActivePlayerId);
        }

        /// <summary>
        /// Written as a periodic timer callback; the state argument is not read. Each player's
        /// OnTimer is asked in turn, and a true result feeds a SUTAKET message into ProcessMessage.
        /// That branch ignores the colour passed and awards the game to whoever is passive at that
        /// moment.
        /// </summary>
        private void OnTimer(object state)
        {
            // A MatchTime of zero means the match has no clock, so neither player's OnTimer is
            // consulted and no one can lose on time.
            if (FMatch.MatchParameters.MatchTime == 0) return;
            // Both colours are checked on every tick with no else. If both report true in the same
            // tick, two SUTAKET messages are processed one after the other.
            if (FBoard.PlayerBlack.OnTimer()) ProcessMessage(TSolvatoMessages.SOLVATO_SUTAKET, TSolvatoPlayerColor.SOLVATO_BLACK_PLAYER, TSolvatoButtons.SOLVATO_NOBTN, 0);
            if (FBoard.PlayerWhite.OnTimer()) ProcessMessage(TSolvatoMessages.SOLVATO_SUTAKET, TSolvatoPlayerColor.SOLVATO_WHITE_PLAYER, TSolvatoButtons.SOLVATO_NOBTN, 0);
        }

        /// <summary>
        /// Ends the current game in favour of the given winner at the current doubling-die level.
        /// The checker count passed is the active player's, as in the other time-out path. GameEnd
        /// returns the state the board moves to next, so its result is stored straight into
        /// GameState.
        /// </summary>
        public void TimeIsUp(TSolvatoPlayerColor winner)
        {
            FBoard.GameState = FMatch.GameEnd(winner, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.ActivePlayerId), false, TSolvatoGameWinType.SOLVATO_GAME_WON);

        }

        /// <summary>
        /// The match is not part of this object's saved state. Serialize writes only the board, so
        /// after Deserialize the match already attached through Match stays in place.
        /// </summary>
        [NonSerialized]
        private TSolvatoMatch FMatch;
        /// <summary>
        /// Returns the live board rather than a copy, so callers can read GameState, CurrentSound
        /// and the player panels after each PostMessage.
        /// </summary>
        public TSolvatoBoard Board { get { return FBoard; } }

        /// <summary>
        /// Must be assigned before PostMessage is called. ProcessMessage reads
        /// FMatch.MatchParameters even for a status request, and both OnTimer and TimeIsUp use it
        /// too.
        /// </summary>
        public TSolvatoMatch Match { get { return FMatch; } set { FMatch = value; } }

        /// <summary>
        /// Returns false when a state that checks turns gets a message from the player who is not
        /// active, or when REGULAR_DICE/ALL_MOVES refuses an in-board MOVE in ALL_MOVES. Every
        /// other path returns true, including messages the current state simply ignores.
        /// Throughout, Player(true) is the panel of the current ActivePlayerId and Player(false)
        /// the other one; each ChangeCurrentPlayer call swaps which panel each refers to.
        /// </summary>
        private bool ProcessMessage(TSolvatoMessages msg, TSolvatoPlayerColor aPlayerId, TSolvatoButtons aBtn, int aParam)
        {
            // Cleared on every call, so a message with no effect leaves no sound from an earlier
            // message for the caller to play again.
            FBoard.CurrentSound = TSolvatoSound.bzmsndNone;
            switch (msg)
            {
                // Only the active player's request changes anything, and it writes to that
                // player's panel. A PipsInfo value other than the two below leaves the text as it
                // is. The early return skips the state switch altogether.
                case TSolvatoMessages.SOLVATO_STATUS:
                    if (aPlayerId == FBoard.ActivePlayerId)
                    {
                        switch (FMatch.MatchParameters.PipsInfo)
                        {
                            case TSolvatoPipsInfo.SOLVATO_SHOW_PIPS:
                                FBoard.Player(true).DisplayText = string.Format("Your PIPs {0}", FBoard.Pips(FBoard.ActivePlayerId));
                                break;
                            case TSolvatoPipsInfo.SOLVATO_SHOW_OPPONENT_PIPS:
                                FBoard.Player(true).DisplayText = string.Format("Your PIPs {0}   Opp  PIPs {1}", FBoard.Pips(FBoard.ActivePlayerId), FBoard.Pips(FBoard.PassivePlayerId));
                                break;
                        }
                    }
                    return true;
                // Ends the game in favour of the passive player. The checker count passed is the
                // active player's, which matches the other GameEnd calls: each one passes the
                // count of the losing side.
                case TSolvatoMessages.SOLVATO_SUTAKET:
                    FBoard.GameState = FMatch.GameEnd(FBoard.PassivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.ActivePlayerId), false, TSolvatoGameWinType.SOLVATO_GAME_WON);
                    return true;
                // Pause toggles in any state except the four setup states. In those states the
                // inner switch breaks, and the message then reaches the state switch, where it
                // matches no case and the call returns true.
                case TSolvatoMessages.SOLVATO_PAUSE:
                    switch (FBoard.GameState)
                    {
                        case TSolvatoGameState.SOLVATO_NOT_INITIALISED:
                        case TSolvatoGameState.SOLVATO_WAITING_TO_START:
                        case TSolvatoGameState.SOLVATO_WAIT_SET_UP_BOARD:
                        case TSolvatoGameState.SOLVATO_WAIT_GET_POSITION_ID:
                            break;
                        default:
                            FBoard.Paused = !FBoard.Paused;
                            return true;
                    }
                    break;
            }
            // Second phase. Each game state accepts only the messages listed under it; any other
            // message falls through and the method returns true with no change.
            switch (FBoard.GameState)
            {

                // Setup states, where no turns are checked. MOVE starts a game from the position
                // set up on the board. SETACTIVEPLAYER instead switches to building the position
                // from a position string.
                case TSolvatoGameState.SOLVATO_WAITING_TO_START:
                case TSolvatoGameState.SOLVATO_WAIT_SET_UP_BOARD:
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            // CheckBoardPositionConfirmity decides whether the set-up position may
                            // start a game. On success the doubling die is reset before GameStart
                            // receives the position string, and NextDiceSet prepares the dice for
                            // the opening roll.
                            if (FBoard.CheckBoardPositionConfirmity() == true)
                            {
                                FBoard.RateDie.InitRateDie();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE;
                                FMatch.GameStart(FBoard.PositionString);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndStart;
                                FMatch.NextDiceSet();
                            }
                            else
                            {
                                // Both panels get the message because either player could have
                                // submitted. The state does not change, so the players can correct
                                // the position and press MOVE again.
                                FBoard.PlayerBlack.DisplayText = "Wrong Position";
                                FBoard.PlayerWhite.DisplayText = "Wrong Position";
                                FBoard.CurrentSound = TSolvatoSound.bzmsndWrong;
                            }
                            break;
                        // The sender becomes the active player. The game is started with no
                        // position string; SetPositionString in the next state attaches the real
                        // position once MOVE is accepted there.
                        case TSolvatoMessages.SOLVATO_SETACTIVEPLAYER:
                            FBoard.ActivePlayerId = aPlayerId;
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_GET_POSITION_ID;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndAccept;
                            FMatch.GameStart("");
                            break;
                    }
                    break;
                // A position is accepted only if each colour has between 1 and 15 checkers on the
                // board. For example, black 15 and white 0 fails and plays the wrong sound while
                // the state stays the same; black 15 and white 15 passes.
                case TSolvatoGameState.SOLVATO_WAIT_GET_POSITION_ID:
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            int black = FBoard.CheckersOnBoard(TSolvatoPlayerColor.SOLVATO_BLACK_PLAYER);
                            int white = FBoard.CheckersOnBoard(TSolvatoPlayerColor.SOLVATO_WHITE_PLAYER);
                            if (black > 15 || black <= 0 || white > 15 || white <= 0)
                                FBoard.CurrentSound = TSolvatoSound.bzmsndWrong;
                            else
                            {
                                // Same start-up steps as the setup-state MOVE, except that the
                                // already started game gets its position through SetPositionString
                                // instead of a new GameStart.
                                FBoard.RateDie.InitRateDie();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE;
                                FMatch.SetPositionString(FBoard.PositionString);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndStart;
                                FMatch.NextDiceSet();
                            }
                            break;
                        // Reads the current position off the board, hands the turn to the other
                        // side (the clock follows), and recomputes both pip counts so the panels
                        // show values for the new position. The new active player's panel goes to
                        // preview and the other to wait.
                        case TSolvatoMessages.SOLVATO_SETACTIVEPLAYER:
                            FBoard.ReadBoardPosition();
                            ChangeCurrentPlayer();

                            FBoard.PlayerBlack.Pips = FBoard.Pips(FBoard.PlayerBlack.PlayerId);
                            FBoard.PlayerWhite.Pips = FBoard.Pips(FBoard.PlayerWhite.PlayerId);
                            FBoard.Player(true).PlayerState = TSolvatoPlayerState.SOLVATO_PLAYER_PREVIEW;
                            FBoard.Player(false).PlayerState = TSolvatoPlayerState.SOLVATO_PLAYER_WAIT;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndAccept;
                            break;
                    }
                    break;
                // Opening roll. No player is active yet, so this state does not check who sent the
                // message.
                case TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE:
                    switch (msg)
                    {
                        // In-board dice: the player who presses a die button becomes active. The
                        // highlighted dice are copied to the other panel so both show the same
                        // selection. The clock is switched directly because ActivePlayerId was
                        // assigned without ChangeCurrentPlayer.
                        case TSolvatoMessages.SOLVATO_RDICE:
                            FBoard.ActivePlayerId = aPlayerId;
                            FBoard.Player(true).OnPressButton(aBtn);
                            FBoard.Player(false).HighlightedDice = FBoard.Player(true).HighlightedDice;
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_FIRST_DICE;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                            FMatch.Timer.Switch(FBoard.ActivePlayerId);

                            break;
                        case TSolvatoMessages.SOLVATO_MOVE:
                        case TSolvatoMessages.SOLVATO_DICETHROW:
                            // aParam holds both dice as two decimal digits: tens for the first
                            // value, units for the second. For example, 53 gives 5 and 3. The loop
                            // draws the next value from the dice set whenever a die is zero or the
                            // two are equal: 44 is a tie, so the next drawn value is decoded.
                            // Every pass overwrites aParam with a fresh draw, including the last
                            // pass, so after the loop aParam holds the value drawn after the dice
                            // that were used.
                            if (aParam != 0)
                            {
                                byte iBlack;
                                byte iWhite;
                                do
                                {
                                    int dice = aParam;
                                    iBlack = (byte)(dice / 10);
                                    iWhite = (byte)(dice % 10);
                                    aParam = FMatch.GetNextDiceFromSet();
                                } while (iBlack * iWhite == 0 || iBlack == iWhite);
                                // With 53 the first die is higher and white becomes active; with
                                // 35 black becomes active. Both panels then show the same pair.
                                FBoard.ActivePlayerId = iBlack > iWhite ? TSolvatoPlayerColor.SOLVATO_WHITE_PLAYER : TSolvatoPlayerColor.SOLVATO_BLACK_PLAYER;
                                FBoard.Player(true).SetDice(iBlack, iWhite);
                                FBoard.Player(false).SetDice(iBlack, iWhite);
                                FMatch.CurrentGame.AddDice(iBlack, iWhite);
                                // The opening roll counts as the first turn's dice, so the game
                                // goes straight to waiting for a move, not for another roll.
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                                FMatch.Timer.Switch(FBoard.ActivePlayerId);
                            }
                            // aParam is tested here after the block above may have replaced it
                            // with the next draw from the set. With CalculateDice enabled, the
                            // engine picks the opening dice and move itself, trying white first
                            // and falling back to black when FindAndApplyNextMoveAndDice returns
                            // null.
                            if (aParam == 0 && FMatch.MatchParameters.CalculateDice)
                            {

                                FBoard.ActivePlayerId = TSolvatoPlayerColor.SOLVATO_WHITE_PLAYER;
                                TSolvatoMove move = FBoard.FindAndApplyNextMoveAndDice(FMatch.MatchParameters.CalculateStrongDice);
                                if (move == null)
                                {
                                    FBoard.ActivePlayerId = TSolvatoPlayerColor.SOLVATO_BLACK_PLAYER;
                                    move = FBoard.FindAndApplyNextMoveAndDice(FMatch.MatchParameters.CalculateStrongDice);
                                }
                                if (move != null)
                                {
                                    // The found move is already applied to the board. It is
                                    // recorded under the mover, its dice are shown on the mover's
                                    // panel, and only then is the turn handed over. Doing this in
                                    // the reverse order would record the move and dice under the
                                    // wrong player.
                                    FMatch.GameAddMove(TSolvatoActionType.PlayingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndMove;
                                    FBoard.Player(true).SetDice(move.GetDie(1), move.GetDie(2));
                                    ChangeCurrentPlayer();
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE;
                                }
                                else
                                    FBoard.ActivePlayerId = TSolvatoPlayerColor.SOLVATO_NO_PLAYER;
                            }
                            break;
                    }
                    break;
                // Dice-entry states. Only the active player may act. The board's dice buttons and
                // an external dice set are handled in separate branches chosen by DiceSetType.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_FIRST_DICE:
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE:
                    if (aPlayerId != FBoard.ActivePlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_RDICE:
                            // Each press adds to the active panel's dice selection, which is
                            // mirrored to the other panel. A GetDice result of 2 moves on to
                            // waiting for a move and 0 moves on to ALL_MOVES. Any other result
                            // keeps this state so that more buttons can be pressed.
                            if (FMatch.MatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                FBoard.Player(true).OnPressButton(aBtn);
                                FBoard.Player(false).HighlightedDice = FBoard.Player(true).HighlightedDice;
                                byte d1, d2;
                                int res = FBoard.Player(true).GetDice(out d1, out d2);
                                if (res == 2)
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                                if (res == 0)
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndClick;
                            }
                            break;
                        case TSolvatoMessages.SOLVATO_MOVE:
                        case TSolvatoMessages.SOLVATO_DICETHROW:
                            // External dice set: aParam is decoded as tens and units (for example,
                            // 62 gives 6 and 2). GetNextDiceFromSet advances the set and its
                            // return value is discarded. Both panels and the game record get the
                            // pair before the state moves on to waiting for a move.
                            if (FMatch.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                int dice = aParam;
                                FMatch.GetNextDiceFromSet();
                                byte d1 = (byte)(dice / 10);
                                byte d2 = (byte)(dice % 10);
                                FBoard.Player(true).SetDice(d1, d2);
                                FBoard.Player(false).SetDice(d1, d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                            }
                            break;
                        // Undoing the dice is allowed only before any move has been recorded. The
                        // game then goes back to the opening roll and the clock is paused.
                        // ActivePlayerId is left as it is, because the next RDICE or throw in
                        // WAIT_FIRST_DICE sets it again.
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            if (FMatch.CurrentGame.MoveCount == 0)
                            {
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE;
                                FBoard.Player(true).ClearDice();
                                FBoard.Player(false).ClearDice();
                                FMatch.Timer.Pause();
                            }
                            break;
                    }
                    break;
                // The active player has dice and must now submit a move; any other sender gets
                // false.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        // Pressing a die button again returns to dice entry. MoveCount decides
                        // whether that is the first-dice or the next-dice state, so a later UNLOAD
                        // there behaves correctly.
                        case TSolvatoMessages.SOLVATO_RDICE:
                            if (FMatch.MatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                FBoard.Player(true).OnPressButton(aBtn);
                                if (FMatch.CurrentGame.MoveCount == 0)
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_FIRST_DICE;
                                else
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                                FBoard.Player(false).HighlightedDice = FBoard.Player(true).HighlightedDice;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndClick;
                            }
                            break;
                        case TSolvatoMessages.SOLVATO_MOVE:
                            // FindAndApplyNextMove works out and applies the move shown on the
                            // board. A null result means the move was rejected and nothing is
                            // recorded.
                            TSolvatoMove move = FBoard.FindAndApplyNextMove();
                            if (move != null)
                            {
                                // A move with no movements is logged as a BearingMove with its own
                                // sound. Any other move is logged as a PlayingMove. Both use the
                                // mover's clock seconds and the position after the move.
                                if (move.MovementCount == 0)
                                {
                                    FMatch.GameAddMove(TSolvatoActionType.BearingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndBearOff;
                                }
                                else
                                {
                                    FMatch.GameAddMove(TSolvatoActionType.PlayingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndMove;

                                }
                                // Zero pips means the mover has finished. The turn is still handed
                                // over, so in ENDING_GAME the active player is the side that did
                                // not finish, which is why ENDING_GAME scores the passive side as
                                // winner.
                                if (FBoard.Pips(FBoard.ActivePlayerId) == 0)
                                {
                                    ChangeCurrentPlayer();
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ENDING_GAME;
                                }
                                else
                                {
                                    ChangeCurrentPlayer();
                                    // Checked after the handover, so it applies to the player who
                                    // moves next. If that player cannot enter from the bar, the
                                    // game goes to a state that records a turn without a move.
                                    if (FBoard.CannotMovingFromBar())
                                        FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR;
                                    else
                                    {
                                        if (FMatch.MatchParameters.CalculateDice)
                                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE;
                                        else
                                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES;
                                    }
                                }
                            }
                            else
                            {
                                // Rejected move: the active panel shows its current dice in the
                                // warning, for example "(6:4)-Wrong Move or Throw". The state is
                                // unchanged so the player can fix the board and press MOVE again.
                                byte d1, d2;
                                FBoard.Player(true).GetDice(out d1, out d2);
                                FBoard.Player(true).PlayerState = TSolvatoPlayerState.SOLVATO_PLAYER_WARNING;
                                FBoard.Player(true).DisplayText = string.Format("({0}:{1})-Wrong Move or Throw", d1, d2);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndWrong;
                            }
                            break;
                    }
                    break;
                // The player to move cannot enter from the bar. MOVE rolls and records a turn with
                // no movement; UNLOAD takes back the move that led here. This state does not check
                // who sent the message.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR:
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            {
                                byte d1, d2;
                                // The dice come from the external set when one is in use, decoded
                                // as tens and units. Otherwise they are drawn from the match
                                // randomiser, because the player had no chance to enter dice on
                                // the board.
                                if (FMatch.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                                {
                                    int dice = aParam;
                                    FMatch.GetNextDiceFromSet();
                                    d1 = (byte)(dice / 10);
                                    d2 = (byte)(dice % 10);
                                }
                                else
                                {
                                    ISolvatoRandom rnd = FMatch.MatchParameters.Randomiser;
                                    d1 = (byte)rnd.Next(1, 6);
                                    d2 = (byte)rnd.Next(1, 6);
                                }
                                FBoard.Player(true).SetDice(d1, d2);
                                // The other panel's dice are cleared so that only the blocked
                                // player's roll is shown.
                                FBoard.Player(false).ClearDice();
                                FMatch.CurrentGame.AddDice(d1, d2);
                                // A move built only from the dice and the sender stands for the
                                // blocked turn. It is logged like a bear-off, after which play
                                // passes to the opponent.
                                TSolvatoMove move = new TSolvatoMove(d1, d2, aPlayerId);
                                FMatch.GameAddMove(TSolvatoActionType.BearingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);

                                ChangeCurrentPlayer();
                                if (FMatch.MatchParameters.CalculateDice)
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE;
                                else
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndBearOff;
                            }
                            break;
                        // Resets the board's pending move, hands the turn back to the previous
                        // mover and drops the last record entry. That mover returns to waiting for
                        // a move and can submit a different one.
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.ResetMove();
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                            FMatch.GameCancelMove();
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                        // The pass button. The previous mover's dice are added to the record
                        // first. A one-game match asks the active player how to resign. Otherwise
                        // the opponent becomes active and is asked whether to take the match.
                        case TSolvatoMessages.SOLVATO_NEXTMOVE:
                            {
                                byte d1, d2;
                                FBoard.Player(false).GetDice(out d1, out d2);
                                FMatch.CurrentGame.AddDice(d1, d2);

                                if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.SOLVATO_WIN_BY_ONE_GAME)
                                {
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_RESIGNING;
                                }
                                else
                                {
                                    ChangeCurrentPlayer();
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_LOSING_THE_MATCH;
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndInvite;
                                }
                            }
                            break;
                        // Doubling here always goes through CONFIRM_RATING, whatever the
                        // ConfirmCube setting.
                        case TSolvatoMessages.SOLVATO_REDOUBLE:
                            if (FBoard.RateDie.CanDouble(aPlayerId))
                                FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_RATING;
                            break;
                    }
                    break;
                // The active player may roll, double, pass or undo. In REGULAR_DICE with board
                // dice, MOVE lets the engine pick both dice and move.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE:
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            // With an external dice set, MOVE behaves exactly like DICETHROW
                            // below: it decodes aParam and moves to waiting for a move.
                            if (FMatch.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                int dice = aParam;
                                FMatch.GetNextDiceFromSet();
                                byte d1 = (byte)(dice / 10);
                                byte d2 = (byte)(dice % 10);
                                FBoard.Player(true).SetDice(d1, d2);
                                FBoard.Player(false).SetDice(d1, d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                            }
                            else
                            {
                                // With board dice, ALL_MOVES refuses MOVE and returns false.
                                // REGULAR_DICE first records the previous mover's dice, then asks
                                // FindAndApplyNextMoveAndDice to choose dice and a move;
                                // CalculateStrongDice selects how strong those dice are.
                                if (FBoard.GameState == TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES)
                                    return false;
                                byte d1, d2;
                                FBoard.Player(false).GetDice(out d1, out d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                                TSolvatoMove move = FBoard.FindAndApplyNextMoveAndDice(FMatch.MatchParameters.CalculateStrongDice);
                                if (move != null)
                                {
                                    // The chosen dice are shown on the mover's panel before the
                                    // move is recorded. The rest follows the manual MOVE path:
                                    // bear-off or playing move, a finish check and a bar check
                                    // after the handover.
                                    FBoard.Player(true).SetDice(move.GetDie(1), move.GetDie(2));
                                    if (move.MovementCount == 0)
                                    {
                                        FMatch.GameAddMove(TSolvatoActionType.BearingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);
                                        FBoard.CurrentSound = TSolvatoSound.bzmsndBearOff;
                                    }
                                    else
                                    {
                                        FMatch.GameAddMove(TSolvatoActionType.PlayingMove, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, move);
                                        FBoard.CurrentSound = TSolvatoSound.bzmsndMove;

                                    }
                                    if (FBoard.Pips(FBoard.ActivePlayerId) == 0)
                                    {
                                        ChangeCurrentPlayer();
                                        FBoard.GameState = TSolvatoGameState.SOLVATO_ENDING_GAME;
                                    }
                                    else
                                    {
                                        ChangeCurrentPlayer();
                                        if (FBoard.CannotMovingFromBar())
                                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR;
                                        else
                                        {
                                            if (FMatch.MatchParameters.CalculateDice)
                                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE;
                                            else
                                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES;
                                        }
                                    }

                                }
                                else
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndWrong;
                            }
                            break;
                        // The previous mover's dice are recorded before the active player starts
                        // entering new dice, so every turn's roll reaches the game record.
                        case TSolvatoMessages.SOLVATO_RDICE:
                            if (FMatch.MatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {

                                {
                                    byte d1, d2;
                                    FBoard.Player(false).GetDice(out d1, out d2);
                                    FMatch.CurrentGame.AddDice(d1, d2);
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                                    FBoard.Player(true).OnPressButton(aBtn);
                                    FBoard.Player(false).HighlightedDice = FBoard.Player(true).HighlightedDice;
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                                }
                            }
                            break;
                        // An external throw: decoded as tens and units, mirrored to both panels,
                        // recorded, and the game moves to waiting for a move.
                        case TSolvatoMessages.SOLVATO_DICETHROW:
                            if (FMatch.MatchParameters.DiceSet.DiceSetType != TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                int dice = aParam;
                                FMatch.GetNextDiceFromSet();
                                byte d1 = (byte)(dice / 10);
                                byte d2 = (byte)(dice % 10);
                                FBoard.Player(true).SetDice(d1, d2);
                                FBoard.Player(false).SetDice(d1, d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndDice;
                            }
                            break;
                        // Undoes the last recorded move. If the record is then empty, the game
                        // goes back to the opening roll with no active player and cleared
                        // highlights. Otherwise the previous mover becomes active again and must
                        // resubmit a move.
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.ResetMove();
                            FMatch.GameCancelMove();
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            if (FMatch.CurrentGame.MoveCount == 0)
                            {
                                FBoard.ActivePlayerId = TSolvatoPlayerColor.SOLVATO_NO_PLAYER;
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_FIRST_DICE;
                                FBoard.Player(true).HighlightedDice = 0;
                                FBoard.Player(false).HighlightedDice = 0;
                            }
                            else
                            {
                                ChangeCurrentPlayer();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                            }
                            break;
                        // Allowed only when the doubling die permits this player to double. With
                        // ConfirmCube the double waits for confirmation. Otherwise the die is
                        // doubled at once and the opponent must answer. Under Jacobian rules the
                        // opponent may also beaver, so the answer state differs, though both
                        // answer states share one handler.
                        case TSolvatoMessages.SOLVATO_REDOUBLE:
                            if (FBoard.RateDie.CanDouble(aPlayerId))
                            {
                                if (FMatch.MatchParameters.ConfirmCube == true)
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_RATING;
                                else
                                {
                                    FBoard.RateDie.Double(aPlayerId);
                                    ChangeCurrentPlayer();

                                    if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.SOLVATO_WIN_BY_JACOBIAN)
                                        FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_BEAVER;
                                    else
                                        FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_REDOUBLE;
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndRate;
                                }
                            }
                            break;

                        // Same pass handling as in the blocked-from-bar state: record the previous
                        // dice, then either ask how to resign or hand over and ask the opponent
                        // about the match.
                        case TSolvatoMessages.SOLVATO_NEXTMOVE:
                            {
                                byte d1, d2;
                                FBoard.Player(false).GetDice(out d1, out d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                                if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.SOLVATO_WIN_BY_ONE_GAME)
                                {
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_RESIGNING;
                                }
                                else
                                {
                                    ChangeCurrentPlayer();
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_LOSING_THE_MATCH;
                                    FBoard.CurrentSound = TSolvatoSound.bzmsndInvite;
                                }
                            }
                            break;
                    }
                    break;
                // Confirming a double runs the same steps as an unconfirmed double. UNLOAD goes
                // back through RollbackGameState to whichever state the board recorded before.
                case TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_RATING:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.RateDie.Double(aPlayerId);
                            ChangeCurrentPlayer();

                            if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.SOLVATO_WIN_BY_JACOBIAN)
                                FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_BEAVER;
                            else
                                FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_REDOUBLE;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndRate;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.RollbackGameState();
                            break;
                    }
                    break;
                // Confirmed take. The die takes the accepted level and the turn returns to the
                // doubler, who goes on to enter from the bar or roll. The take is logged at the
                // current level with the take flag set.
                case TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_DOUBLE_PASSING:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.RateDie.Take();
                            ChangeCurrentPlayer();
                            if (FBoard.CannotMovingFromBar())
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR;
                            else
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE;
                            FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, FBoard.RateDie.RateLevel, true, false);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndPass;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.RollbackGameState();
                            break;
                    }
                    break;
                // Confirmed pass. After the handover the doubler is active and wins. The log entry
                // uses twice the rate level cast to a byte; for example, level 4 is logged as 8.
                // The checker count passed to GameEnd is the count of the side that passed.
                case TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_PASSING:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.RateDie.Pass();
                            ChangeCurrentPlayer();
                            FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, (byte)(FBoard.RateDie.RateLevel * 2), false, false);

                            FBoard.GameState = FMatch.GameEnd(FBoard.ActivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.PassivePlayerId), true, TSolvatoGameWinType.SOLVATO_GAME_WON);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndLose;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.RollbackGameState();
                            break;
                    }
                    break;
                // The opponent of the player who pressed pass is now active. MOVE gives that
                // opponent the game. UNLOAD hands the turn back and returns to dice entry.
                case TSolvatoGameState.SOLVATO_ASK_FOR_LOSING_THE_MATCH:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.GameState = FMatch.GameEnd(FBoard.ActivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.PassivePlayerId), false, TSolvatoGameWinType.SOLVATO_GAME_WON);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndEnd;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                    }
                    break;
                // The player offered the double answers. ACCEPT takes (or asks to confirm under
                // ConfirmCube). BEAVER, allowed only under Jacobian rules, redoubles back. PASS
                // gives up the game.
                case TSolvatoGameState.SOLVATO_ASK_FOR_REDOUBLE:
                case TSolvatoGameState.SOLVATO_ASK_FOR_BEAVER:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_ACCEPT:
                            // Without confirmation, the take hands the turn back to the doubler.
                            // The doubler then either faces the bar check or returns to dice
                            // entry, unlike the confirmed take, which goes to the state where the
                            // engine rolls.
                            if (FMatch.MatchParameters.ConfirmCube)
                                FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_DOUBLE_PASSING;
                            else
                            {
                                FBoard.RateDie.Take();
                                ChangeCurrentPlayer();
                                if (FBoard.CannotMovingFromBar())
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR;
                                else
                                    FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                                FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, FBoard.RateDie.RateLevel, true, false);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndPass;

                            }
                            break;
                        case TSolvatoMessages.SOLVATO_BEAVER:
                            // Beaver is ignored outside Jacobian matches. Otherwise the die
                            // records the beaver and the doubler becomes active to answer it.
                            if (FMatch.MatchParameters.MatchType == TSolvatoMatchWinType.SOLVATO_WIN_BY_JACOBIAN)
                            {
                                FBoard.RateDie.Beaver();
                                ChangeCurrentPlayer();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_FOR_BEAVER_EVAL;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndBeaver;
                            }
                            break;
                        case TSolvatoMessages.SOLVATO_NEXTMOVE:
                            // Passing ends the game for the doubler at once. The log stores twice
                            // the rate level, as in the confirmed pass.
                            if (FMatch.MatchParameters.ConfirmCube)
                                FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_CONFIRM_PASSING;
                            else
                            {
                                FBoard.RateDie.Pass();
                                ChangeCurrentPlayer();
                                FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, (byte)(FBoard.RateDie.RateLevel * 2), false, false);

                                FBoard.GameState = FMatch.GameEnd(FBoard.ActivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.PassivePlayerId), true, TSolvatoGameWinType.SOLVATO_GAME_WON);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndLose;
                            }
                            break;
                    }
                    break;
                // The doubler answers the beaver. UNLOAD withdraws the beaver and asks the
                // beavering player again.
                // ACCEPT plays on. PASS ends the game for the beavering player.
                case TSolvatoGameState.SOLVATO_WAIT_FOR_BEAVER_EVAL:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_ASK_FOR_BEAVER;
                            FBoard.RateDie.ResetBeaver();
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                        case TSolvatoMessages.SOLVATO_ACCEPT:
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                            // The doubler stays active and returns to dice entry, because no
                            // handover happens here. The log entry uses half the rate level; for
                            // example, level 8 is logged as 4, with both flags set.
                            FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, (byte)((FBoard.RateDie.RateLevel / 2)), true, true);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndPass;
                            break;
                        case TSolvatoMessages.SOLVATO_NEXTMOVE:
                            // Winner is the passive side, which is the beavering player, and the
                            // checker count passed is the doubler's.
                            FBoard.RateDie.Pass();
                            FMatch.GameAddMove(TSolvatoActionType.Passing, FBoard.ActivePlayerId, FBoard.CurrentMoveNo, FBoard.Player(true).Seconds, FBoard.PositionString, FBoard.RateDie.RateLevel, false, true);

                            FBoard.GameState = FMatch.GameEnd(FBoard.PassivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.ActivePlayerId), true, TSolvatoGameWinType.SOLVATO_GAME_WON);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndLose;
                            break;
                    }
                    break;
                // Entered after the finishing move and a handover, so the active player is the one
                // who did not finish. MOVE scores the game and UNLOAD takes the finishing move
                // back.
                case TSolvatoGameState.SOLVATO_ENDING_GAME:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            // With board dice, the finishing roll is still on the other panel and
                            // is added to the record before the game is scored.
                            if (FMatch.MatchParameters.DiceSet.DiceSetType == TSolvatoDiceSetType.SOLVATO_DICE_IN_BOARD)
                            {
                                byte d1, d2;
                                FBoard.Player(false).GetDice(out d1, out d2);
                                FMatch.CurrentGame.AddDice(d1, d2);
                            }
                            {
                                // The win type is upgraded step by step: gammon if the losing
                                // (active) side qualifies, then backgammon only if it is also a
                                // gammon. A plain win stays plain.
                                TSolvatoGameWinType winType = TSolvatoGameWinType.SOLVATO_GAME_WON;
                                if (FBoard.IsGammon(FBoard.ActivePlayerId))
                                {
                                    winType = TSolvatoGameWinType.SOLVATO_GAME_WON_GAMMON;
                                    if (FBoard.IsBackgammon(FBoard.ActivePlayerId))
                                        winType = TSolvatoGameWinType.SOLVATO_GAME_WON_BACKGAMMON;
                                }
                                FBoard.GameState = FMatch.GameEnd(FBoard.PassivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.ActivePlayerId), false, winType);
                                FBoard.CurrentSound = TSolvatoSound.bzmsndEnd;
                            }
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            // Takes back the finishing move: the pending move is reset, the turn
                            // returns to the finisher and the last record entry is dropped.
                            FBoard.ResetMove();
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE;
                            FMatch.GameCancelMove();
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                    }
                    break;
                // A one-game match offers two resign levels. BUTTON1 hands the decision to the
                // opponent as a resignation scored as a normal win. BUTTON2 offers one scored as a
                // gammon. Other buttons change nothing. UNLOAD returns to dice entry without a
                // handover.
                case TSolvatoGameState.SOLVATO_ASK_FOR_RESIGNING:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_RDICE:
                            if (aBtn == TSolvatoButtons.SOLVATO_BUTTON1)
                            {
                                ChangeCurrentPlayer();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_RESIGNING_DOUBLE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndLose;
                            }
                            if (aBtn == TSolvatoButtons.SOLVATO_BUTTON2)
                            {

                                ChangeCurrentPlayer();
                                FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_RESIGNING_TRIPPLE;
                                FBoard.CurrentSound = TSolvatoSound.bzmsndLose;
                            }
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                            break;
                    }
                    break;
                // The opponent accepts the resignation with MOVE and wins at the current die
                // level, or refuses with UNLOAD, which gives the turn back to the resigning player
                // at dice entry.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_RESIGNING_DOUBLE:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.GameState = FMatch.GameEnd(FBoard.ActivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.PassivePlayerId), false, TSolvatoGameWinType.SOLVATO_GAME_WON);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndEnd;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                    }
                    break;
                // Same as the other resignation state, except that acceptance scores the game as a
                // gammon.
                case TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_RESIGNING_TRIPPLE:
                    if (FBoard.ActivePlayerId != aPlayerId) return false;
                    switch (msg)
                    {
                        case TSolvatoMessages.SOLVATO_MOVE:
                            FBoard.GameState = FMatch.GameEnd(FBoard.ActivePlayerId, FBoard.RateDie.RateLevel, FBoard.CheckersOnBoard(FBoard.PassivePlayerId), false, TSolvatoGameWinType.SOLVATO_GAME_WON_GAMMON);
                            FBoard.CurrentSound = TSolvatoSound.bzmsndEnd;
                            break;
                        case TSolvatoMessages.SOLVATO_UNLOAD:
                            ChangeCurrentPlayer();
                            FBoard.GameState = TSolvatoGameState.SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE;
                            FBoard.CurrentSound = TSolvatoSound.bzmsndCancel;
                            break;
                    }
                    break;
            }
            // Reached for every handled or ignored message in states without a turn check, and for
            // valid senders in the other states.
            return true;
        }

        /// <summary>
        /// Only the board is built here. Match stays null until the Match property is set.
        /// </summary>
        public TSolvatoBoardAutomat(TSolvatoStateList aStateList)
        {
            FBoard = new TSolvatoBoard(aStateList);
        }

        /// <summary>
        /// Maps each button to one internal message and passes aParam through unchanged. For MOVE
        /// and THROWDICE, aParam carries the dice as tens and units. Any button not listed returns
        /// false without touching the state machine. No button produces SUTAKET; that message is
        /// produced only by OnTimer.
        /// </summary>
        public bool PostMessage(TSolvatoButtons aBtn, TSolvatoPlayerColor aPlayerId, int aParam)
        {
            switch (aBtn)
            {
                case TSolvatoButtons.SOLVATO_BUTTON1:
                case TSolvatoButtons.SOLVATO_BUTTON2:
                case TSolvatoButtons.SOLVATO_BUTTON3:
                case TSolvatoButtons.SOLVATO_BUTTON4:
                case TSolvatoButtons.SOLVATO_BUTTON5:
                case TSolvatoButtons.SOLVATO_BUTTON6:
                case TSolvatoButtons.SOLVATO_BUTTONALL:
                    // All six die buttons and the all-dice button become RDICE. The button itself
                    // travels in aBtn so the player panel can tell which die was pressed.
                    return ProcessMessage(TSolvatoMessages.SOLVATO_RDICE, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_UNLOAD:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_UNLOAD, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_PASS:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_NEXTMOVE, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_ACCEPT:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_ACCEPT, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_REDOUBLE:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_REDOUBLE, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_MOVE:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_MOVE, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_BEAVER:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_BEAVER, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_INFO:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_STATUS, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_SWITCHPLAYERS:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_SETACTIVEPLAYER, aPlayerId, aBtn, aParam);
                case TSolvatoButtons.SOLVATO_THROWDICE:
                    return ProcessMessage(TSolvatoMessages.SOLVATO_DICETHROW, aPlayerId, aBtn, aParam);
            }
            return false;
        }

        /// <summary>
        /// Only the board is written; the match is kept outside the saved state.
        /// </summary>
        public void Serialize(System.IO.BinaryWriter writer)
        {
            FBoard.Serialize(writer);
        }

        /// <summary>
        /// Reads into the existing board rather than creating a new one, so the reads must mirror
        /// what Serialize wrote. The attached match stays in place.
        /// </summary>
        public void Deserialize(System.IO.BinaryReader reader)
        {
            FBoard.Deserialize(reader);
        }
    }


}
