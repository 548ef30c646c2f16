using System;
using System.ComponentModel;

namespace Ralvoro.Types {
  /// <summary>
  /// Callback used to play a sound for a given duration on behalf of one player.
  /// </summary>
  public delegate void SoundDelegate(int aDuration, TSolvatoPlayerColor aPlayer);

  public enum CheckerColor {
    Black,
    Blue,
    Brown,
    Cyan,
    Green,
    LightBlue,
    Red,
    Silver,
    Yellow
  }

  public enum RulesType {
    Backgammon,
    RussianBackgammon
  }

  public enum TSolvatoSide {
    Left,
    Right
  }

  public enum TSolvatoCorelEventType {
    MatchBegin,
    MatchEnd,
    GameBegin,
    GameEnd
  }

  public enum TSolvatoCorelState {
    Created,
    IsPlaying,
    Delayed,
    Finished,
  }

  public enum TSolvatoGameWinType {
    DropDouble,
    Normal,
    Gammon,
    Backgammon
  }

  public enum TSolvatoPlayerState {    
    // New Match, no turn selected
    None,
    PlayerNotSelected,
    // Inactive, after the move is made there is accepting in play
    WaitForMoveAccept,
    Inactive,
    // Active, after dice is rolled there is rolling interrupts - dice will be changed so the player changes the decision
    DiceOrDouble,
    FirstDice,
    Dice,
    Roll,
    // Double, after double is confirmed, you can drop in static mode or wait opponent response in rolling mode
    DoubleConfirm,
    // waiting for response of opponent in acting mode
    DoubleAcceptingBeaver,
    DoubleAccepting,
    // Take, after take is confirmed, you can choose normal or beaver option in static mode or wait opponent response in rolling mode
    TakeConfirm,
    // Pass, after pass is confirmed, you can choose cube points in static mode or wait opponent response in rolling mode
    PassConfirm,
    // Now opponent accepting Beaver or redouble
    BeaverAccepting,
    // During move making, there is a accept button in static match mode and rolling in acting mode
    MoveMaking,
    WrongMoveMade,
    // The move is made, the player accepting or requesting undo
    MoveAccepting,
    MoveAcceptingOk,
    // The move is made, the player accepting or requesting undo, after last move is made (last possible move)
    LastMoveAccepting,
    // Losers and winners body
    Winner,
    Loser,
    // For editing - now inactive state
    InitBoard, 
    Look,
    PassTypeSelect,
    // Opponent responses behaviour
    PassNormalAccept,
    PassGammonAccept,
    PassAccept,
    WaitForPassAccept,    
    SkipMoving
  }

  public enum TSolvatoPlayerActivity {
    Active,
    Passive

  }

  /// <summary>
  /// Error is -1, so Start is 0 and the values that follow count up from there.
  /// </summary>
  public enum TSolvatoMessages {
    Error = (-1),
    Start,
    Pause,
    Dice,
    Take,
    Double,    
    Pass,    
    Beaver,
    Ok,
    Reset,
    DiceOver,
    Position,
    TimeIsUp,
    Roll,
    Info
  }

  public enum TSolvatoSound {
    None,
    Roll,
    Die,
    Error,
    Move,
    SkipMove,
    Double,
    Beaver,
    Take,
    Pass,
    Reset,
    TimeIsUp,
    GameOver,
    GameStart,
    Resign,
    InitBoard
  }

  public enum TSolvatoMatchWinType {
    Scores,
    FixedGames,
    MoneyGame    
  }

  public enum TSolvatoDiceSetType {
    Manual,
    Generate,
    CommonDice,
    FromFile
  }

  // buttons disable and enable definition for different states
  public enum TSolvatoButtons {
    None = 0,
    Die1 = 1,
    Die2 = 2,
    Die3 = 4,
    Die4 = 8,
    Die5 = 16,
    Die6 = 32,
    Doublet = 64,
    Roll = 128,
    Take = 256,
    Double = 512,
    Pass = 1024,
    Clear = 2048,
    Ok = 4096,
    Beaver = 8192,
    Info = 16384,
    Position = 32768,
    /// <summary>
    /// All six die buttons plus Doublet: 1+2+4+8+16+32+64 = 127.
    /// </summary>
    AllDice = 1 + 2 + 4 + 8 + 16 + 32 + 64
  }

  /// <summary>
  /// NotEmpty comes after the real colours. Inserting a member before it renumbers it.
  /// </summary>
  public enum TSolvatoPlayerColor {
    None,
    Black, 
    White,
    NotEmpty
  }

  public enum TSolvatoPipsInfo {
    None,
    Your,
    Both
  }

  public enum TSolvatoMatchMode {
    Play,
    Look,
    Wait
  }

  /// <summary>
  /// The Description attribute holds each format's file extension.
  /// </summary>
  public enum FileFormat {
    [Description(".sgf")]
    SGF,
    [Description(".solvato")]
    SOLVATO,
    [Description(".jf")]
    JellyFish
  }

  /// <summary>
  /// Serialized and switched-on enums take their value from position, so append new members rather
  /// than inserting them.
  /// </summary>
  public enum TSolvatoGameState {
    None,
    NextGame,
    PlayerSelecting,
    Roll,
    Dice,
    FirstDice,
    DoubleAcceptingBeaver,
    DoubleConfirm,
    DoubleAccepting,
    TakeConfirm,
    PassConfirm,
    BeaverAccepting,
    MoveMaking,
    MoveAccepting,
    SkipMoveAccepting,
    MoveAcceptingOk,
    LastMoveAccepting,
    PassTypeSelecting,
    PassNormalAccepting,
    PassGammonAccepting,
    PassAccepting,
    InitBoard,
    LookMode
  }

}
