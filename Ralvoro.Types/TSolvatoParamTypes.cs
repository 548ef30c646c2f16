/*
 * Declares the shared enums and a sound callback used across match settings, player and game
 * states, dice, buttons and file formats. Most enums list primary members numbered from 0 in
 * order, followed by alias members that reuse an existing value; an alias is only a second name,
 * so code, casts and stored bytes cannot tell it apart from its primary, and two aliases of one
 * value cannot both be case labels in a single switch. Enum.ToString on such a value may return
 * any of its names. RulesType, TSolvatoMatchWinType and TSolvatoDiceSetType are written as single
 * bytes by the match parameters, so reordering their members changes how stored data reads back.
 */
using System;
using System.ComponentModel;

namespace Ralvoro.Types {
  /// <summary>
  /// Receives a duration and the player colour the sound belongs to.
  /// </summary>
  public delegate void SoundDelegate(int aDuration, TSolvatoPlayerColor aPlayer);

  /// <summary>
  /// Members take the values 0 to 8 in the listed order.
  /// </summary>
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

  /// <summary>
  /// Only two distinct values exist, Backgammon 0 and RussianBackgammon 1; the six prefixed names
  /// are aliases of these.
  /// </summary>
  public enum RulesType {
    Backgammon,
    RussianBackgammon,
    grtBackgammon = Backgammon,
    SolvatoRlBackgammon = Backgammon,
    BACKGAMMON = Backgammon,
    grtLongBackgammon = RussianBackgammon,
    SolvatoRlLongBackgammon = RussianBackgammon,
    ltLongBackgammon = RussianBackgammon
  }

  public enum TSolvatoSide {
    Left,
    Right
  }

  /// <summary>
  /// Four values, 0 to 3; the ce-prefixed names are aliases.
  /// </summary>
  public enum TSolvatoCorelEventType {
    MatchBegin,
    MatchEnd,
    GameBegin,
    GameEnd,
    ceMatchBegin = MatchBegin,
    ceMatchEnd = MatchEnd,
    ceGameBegin = GameBegin,
    ceGameEnd = GameEnd
  }

  /// <summary>
  /// Four values, 0 to 3; each cs-prefixed alias maps to one of them.
  /// </summary>
  public enum TSolvatoCorelState {
    Created,
    IsPlaying,
    Delayed,
    Finished,
    csNotListeningNoMatch = Created,
    csListeningMatchInProgress = IsPlaying,
    csNotListeningMatchInProgress = Delayed,
    csNotListeningMatchOver = Finished
  }

  /// <summary>
  /// DropDouble 0, Normal 1, Gammon 2, Backgammon 3; Propose and gwtRes are also 0, and each
  /// remaining alias equals one of the three win kinds.
  /// </summary>
  public enum TSolvatoGameWinType {
    DropDouble,
    Normal,
    Gammon,
    Backgammon,
    SOLVATO_GAME_WON = Normal,
    SolvatoWinTypeSingle = Normal,
    SOLVATO_GAME_WON_GAMMON = Gammon,
    SolvatoWinTypeGammon = Gammon,
    SOLVATO_GAME_WON_BACKGAMMON = Backgammon,
    SolvatoWinTypeBackgammon = Backgammon,
    Propose = DropDouble,
    gwtRes = DropDouble
  }

  public enum TSolvatoPlayerState {    
    // New Match, no turn selected
    None,
    /// <summary>
    /// Every member from None through psWhiteEndGameCalc gets its own value; SolvatoPlStWaitStart
    /// and the ps-prefixed names are distinct states, not aliases.
    /// </summary>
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
    SkipMoving,
    SolvatoPlStWaitStart,
    psChoicePassToDouble,
    psChoicePlay,
    psChoicePlayToDouble,
    psChoiceToPass,
    psChoicedToPlay,
    psCoinToss,
    psEndBackgammonGo,
    psEndGameGo,
    psEndGammonGo,
    psEndMatchGo,
    psIdle,
    psInit,
    psOfferDouble,
    psWaitBlackClock,
    psWaitDeclineTiming,
    psWaitDoubleChoice,
    psWaitDoubleDice,
    psWaitEndReport,
    psWaitGetTiming,
    psWaitNextMove,
    psWaitNextRoll,
    psWaitPlayToDoubleChoice,
    psWaitStatusReport,
    psWaitWhiteClock,
    psWhiteEndGameCalc,
    /// <summary>
    /// Aliases from here add no new values; their names need not match the primary, for example
    /// SolvatoPlStMatchOver is 0, the same as None.
    /// </summary>
    SolvatoPlStMatchOver = None,
    SolvatoPlStThrowDice = PlayerNotSelected,
    SolvatoPlStThrowDiceWait = WaitForMoveAccept,
    SolvatoPlStWaitMove = Inactive,
    SOLVATO_PLAYER_WAIT = Inactive,
    SolvatoPlStDoRoll = DiceOrDouble,
    SolvatoPlStDoRollReDouble = Dice,
    SolvatoPlStDoReRoll = FirstDice,
    SolvatoPlStDoMove = Roll,
    SolvatoPlStWrongPlay = MoveMaking,
    SolvatoPlStWrongPlayNotUse = WrongMoveMade,
    SOLVATO_PLAYER_WARNING = WrongMoveMade,
    SolvatoPlStWaitDoubleMove = DoubleConfirm,
    SolvatoPlStWaitTakeMove = TakeConfirm,
    SolvatoPlStWaitPassMove = PassConfirm,
    SolvatoPlStWaitDouble = DoubleAccepting,
    SolvatoPlStWaitDoubleRep = DoubleAcceptingBeaver,
    SolvatoPlStWaitBeaver = BeaverAccepting,
    SolvatoPlStWaitSkipMoveMove = SkipMoving,
    SolvatoPlStFirstMove = MoveAccepting,
    SolvatoPlStFirstDoMove = MoveAcceptingOk,
    SolvatoPlStWaitFinish = LastMoveAccepting,
    SolvatoPlStAverageStart = InitBoard,
    SOLVATO_PLAYER_PREVIEW = InitBoard,
    SolvatoPlStResignNormal = PassAccept,
    SolvatoPlStResignWait = WaitForPassAccept,
    SolvatoPlStResignGammonOffered = PassGammonAccept,
    SolvatoPlStResignNormalOffered = PassNormalAccept,
    SolvatoPlStResignSelection = PassTypeSelect
  }

  public enum TSolvatoPlayerActivity {
    Active,
    Passive

  }

  public enum TSolvatoMessages {
    /// <summary>
    /// Error is set to -1, so Start becomes 0 and the rest run up to Info at 13.
    /// </summary>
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
    Info,
    SOLVATO_PAUSE = Pause,
    SOLVATO_RDICE = Dice,
    SOLVATO_ACCEPT = Take,
    SOLVATO_REDOUBLE = Double,
    SOLVATO_NEXTMOVE = Pass,
    SOLVATO_BEAVER = Beaver,
    SOLVATO_MOVE = Ok,
    SOLVATO_UNLOAD = Reset,
    SOLVATO_SETACTIVEPLAYER = Position,
    SOLVATO_SUTAKET = TimeIsUp,
    SOLVATO_DICETHROW = Roll,
    SOLVATO_STATUS = Info
  }

  public enum TSolvatoSound {
    /// <summary>
    /// Primaries run 0 to 15; the bzmsnd names and bsNone are aliases, and bsNone and bzmsndNone
    /// are both 0.
    /// </summary>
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
    InitBoard,
    bsNone = None,
    bzmsndNone = None,
    bzmsndDice = Roll,
    bzmsndClick = Die,
    bzmsndWrong = Error,
    bzmsndMove = Move,
    bzmsndBearOff = SkipMove,
    bzmsndRate = Double,
    bzmsndBeaver = Beaver,
    bzmsndPass = Take,
    bzmsndLose = Pass,
    bzmsndCancel = Reset,
    bzmsndEnd = GameOver,
    bzmsndStart = GameStart,
    bzmsndInvite = Resign,
    bzmsndAccept = InitBoard
  }

  public enum TSolvatoMatchWinType {
    /// <summary>
    /// Scores 0, FixedGames 1, MoneyGame 2; this byte value is what the match parameters store.
    /// </summary>
    Scores,
    FixedGames,
    MoneyGame,
    mtNPoints = Scores,
    SOLVATO_WIN_BY_ONE_GAME = FixedGames,
    SOLVATO_WIN_BY_JACOBIAN = MoneyGame
  }

  public enum TSolvatoDiceSetType {
    /// <summary>
    /// Manual 0, Generate 1, CommonDice 2, FromFile 3; both aliases equal Manual.
    /// </summary>
    Manual,
    Generate,
    CommonDice,
    FromFile,
    dsUseNoDice = Manual,
    SOLVATO_DICE_IN_BOARD = Manual
  }

  // buttons disable and enable definition for different states
  public enum TSolvatoButtons {
    /// <summary>
    /// Each primary is a distinct power of two meant to be combined with bitwise OR, as AllDice =
    /// 127 does for Die1 through Doublet. Without the Flags attribute, ToString on a combination
    /// such as Die1 | Die2 prints the number 3.
    /// </summary>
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
    AllDice = 1 + 2 + 4 + 8 + 16 + 32 + 64,
    SOLVATO_NOBTN = None,
    Nan = None,
    SOLVATO_BUTTON1 = Die1,
    /// <summary>
    /// Aliases here reuse single bits for other buttons, so NormalResign and Die1 are the same bit
    /// and cannot be shown apart in one mask.
    /// </summary>
    NormalResign = Die1,
    SOLVATO_BUTTON2 = Die2,
    GammonResign = Die2,
    SOLVATO_BUTTON3 = Die3,
    SOLVATO_BUTTON4 = Die4,
    SOLVATO_BUTTON5 = Die5,
    SOLVATO_BUTTON6 = Die6,
    SOLVATO_BUTTONALL = Doublet,
    DoubleDice = Doublet,
    SOLVATO_THROWDICE = Roll,
    SOLVATO_ACCEPT = Take,
    Yes = Take,
    SOLVATO_REDOUBLE = Double,
    RollDouble = Double,
    SOLVATO_PASS = Pass,
    No = Pass,
    SOLVATO_UNLOAD = Clear,
    Cancel = Clear,
    SOLVATO_MOVE = Ok,
    SOLVATO_BEAVER = Beaver,
    SOLVATO_INFO = Info,
    SOLVATO_SWITCHPLAYERS = Position,
    Red = Position,
    RollDice = AllDice
  }

  public enum TSolvatoPlayerColor {
    /// <summary>
    /// None 0, Black 1, White 2, NotEmpty 3; the ds aliases map home to Black, opponent to White
    /// and both to NotEmpty.
    /// </summary>
    None,
    Black, 
    White,
    NotEmpty,
    pcNone = None,
    SolvatoPlayerNone = None,
    SOLVATO_NO_PLAYER = None,
    NoColor = None,
    dsNone = None,
    pcBlack = Black,
    SolvatoPlayerBlack = Black,
    BLACK = Black,
    SOLVATO_BLACK_PLAYER = Black,
    dsHome = Black,
    pcWhite = White,
    SolvatoPlayerWhite = White,
    WHITE = White,
    SOLVATO_WHITE_PLAYER = White,
    dsOpponent = White,
    dsBoth = NotEmpty
  }

  public enum TSolvatoPipsInfo {
    /// <summary>
    /// Your, value 1, is the default in the match parameters, which neither serialize nor reset it.
    /// </summary>
    None,
    Your,
    Both,
    SOLVATO_SHOW_PIPS = Your,
    SOLVATO_SHOW_OPPONENT_PIPS = Both
  }

  public enum TSolvatoMatchMode {
    Play,
    Look,
    Wait
  }

  public enum FileFormat {
    /// <summary>
    /// Each primary carries its file extension as a Description; the ff-prefixed aliases are
    /// separate fields without the attribute.
    /// </summary>
    [Description(".sgf")]
    SGF,
    [Description(".solvato")]
    SOLVATO,
    [Description(".jf")]
    JellyFish,
    ffSgfFormat = SGF,
    ffSolvatoFormat = SOLVATO,
    ffJellyFish = JellyFish
  }

  public enum TSolvatoGameState {
    /// <summary>
    /// Primaries run 0 upward in order through gsStartWhiteEndGameCalc; only the last three members
    /// are aliases.
    /// </summary>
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
    LookMode,
    SOLVATO_ASK_FOR_BEAVER,
    SOLVATO_ASK_FOR_CONFIRM_DOUBLE_PASSING,
    SOLVATO_ASK_FOR_CONFIRM_PASSING,
    SOLVATO_ASK_FOR_CONFIRM_RATING,
    SOLVATO_ASK_FOR_LOSING_THE_MATCH,
    SOLVATO_ASK_FOR_REDOUBLE,
    SOLVATO_ASK_FOR_RESIGNING,
    SOLVATO_ENDING_GAME,
    SOLVATO_NOT_INITIALISED,
    SOLVATO_WAITING_TO_START,
    SOLVATO_WAIT_FIRST_DICE,
    SOLVATO_WAIT_FOR_BEAVER_EVAL,
    SOLVATO_WAIT_GET_POSITION_ID,
    SOLVATO_WAIT_SET_UP_BOARD,
    SOLVATO_WAIT_TO_SUBMIT_ALL_MOVES,
    SOLVATO_WAIT_TO_SUBMIT_FIRST_DICE,
    SOLVATO_WAIT_TO_SUBMIT_NEXT_DICE,
    SOLVATO_WAIT_TO_SUBMIT_NEXT_MOVE,
    SOLVATO_WAIT_TO_SUBMIT_REGULAR_DICE,
    SOLVATO_WAIT_TO_SUBMIT_RESIGNING_DOUBLE,
    SOLVATO_WAIT_TO_SUBMIT_RESIGNING_TRIPPLE,
    SOLVATO_WAIT_TO_SUBMIT_UNABLE_FROM_BAR,
    gsChoicePassToDouble,
    gsChoicePlay,
    gsChoicePlayToDouble,
    gsChoiceToPass,
    gsChoicedToDouble,
    gsChoicedToPlay,
    gsCoinToss,
    gsEndBackgammonGo,
    gsEndGameGo,
    gsEndGammonGo,
    gsEndMatchGo,
    gsEndStartGetTiming,
    gsGameBegin,
    gsMatchOver,
    gsOfferDouble,
    gsStartClockBlack,
    gsStartClockWhite,
    gsStartDoubleDice,
    gsStartGetTiming,
    gsStartWaitNextMove,
    gsStartWaitNextMoveReport,
    gsStartWhiteEndGameCalc,
    gsCanceled = SOLVATO_NOT_INITIALISED,
    /// <summary>
    /// gsStartBoard and gsMatchBegin share the value of SOLVATO_WAITING_TO_START and are
    /// indistinguishable at runtime.
    /// </summary>
    gsStartBoard = SOLVATO_WAITING_TO_START,
    gsMatchBegin = SOLVATO_WAITING_TO_START
  }

}
