using System;
using System.IO;
using Ralvoro.FileFormats;
using Ralvoro.Timer;
using Ralvoro.Types;
using Ralvoro.Utils;
using Ralvoro.Random;
using Ralvoro.Interfaces;

namespace Ralvoro.Corel
{
	
/// <summary>
/// This is the game abstraction. This classses purpose is to keep all the parameters that definest the game state,
/// the board state (in CurrentState), the players state (in FPlayerWhite and FPlayerBlack),
/// and the common dice (in RateDie). As it is shown the users interface
/// is related directly to a game object, a class object of this kind. Are also provided routines to find
/// the possible moves given a rolled dice, and to find moves given a board state diference. The class is
/// derived it also from ISolvatoSerializableObject to allow to be transmited over internet.
/// </summary>
	public class TSolvatoBoard:ISolvatoSerializableObject
	{
		private ISolvatoRules FRules;
		private TSolvatoRateDie FRateDie;
		private bool FReflect;
		private TSolvatoBoardPlayer FPlayerWhite;
		private TSolvatoBoardPlayer FPlayerBlack;
		private TSolvatoStateList FBoardStateList;
		private short FMaxSeconds;

		/// <summary>
		///  This class constructor must receive a reference to a list of board states.
		/// </summary>
		/// <param name="aBoardStateList"> The reference to the list of board states that defines the behavior of this class. </param>
		public TSolvatoBoard(TSolvatoStateList aBoardStateList)
		{
			// CurrentState is assigned by a field initializer, and field initializers run before
			// the constructor body, so it already exists here even though it is declared near the
			// end of the class.
			CurrentState.Paused=false;
			FBoardStateList = aBoardStateList;
			FRateDie = new TSolvatoRateDie();
			FPlayerWhite = new TSolvatoBoardPlayer(TSolvatoPlayerColor.pcWhite,FRateDie);
			FPlayerBlack = new TSolvatoBoardPlayer(TSolvatoPlayerColor.pcBlack,FRateDie);
			CurrentState.ActivePlayerId = TSolvatoPlayerColor.pcNone; //No active player when Match is Canceled
			CurrentState.GameState = TSolvatoGameState.gsCanceled; //No Active game
			CurrentState.MoveNo=0;
			CurrentState.CurrentSound = TSolvatoSound.bsNone;
			// Setting RulesType replaces FRules and creates a board position, so this must come
			// before the position below, which reads Rules.RulesType through FRules.
			RulesType = RulesType.grtBackgammon;
			// This repeats the position creation the RulesType setter has just done. It does not
			// go through SetState, so the board is an empty factory position and not
			// FRules.StartPosition().
			CurrentState.BoardPosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
		}
		/// <summary>
		/// Gets or sets the reference of a variable that stores the ActivePlayerId
		/// </summary>
		public Ralvoro.Types.TSolvatoPlayerColor ActivePlayerId { 
			get {return CurrentState.ActivePlayerId;} 
			set {CurrentState.ActivePlayerId = value;}
		}
		/// <summary>
		/// Gets Pasive player Id
		/// </summary>
		public Ralvoro.Types.TSolvatoPlayerColor PassivePlayerId
		{
			get
			{
				// Any value other than white or black, including pcNone before a match starts, has
				// no opponent and gives pcNone.
				switch (CurrentState.ActivePlayerId)
				{
					case TSolvatoPlayerColor.pcWhite:
						return TSolvatoPlayerColor.pcBlack;
					case TSolvatoPlayerColor.pcBlack:
						return TSolvatoPlayerColor.pcWhite;
					default:
						return TSolvatoPlayerColor.pcNone;
				}
			}
		}
		/// <summary>
		/// Gets or sets the reference of a variable that stores the suspended state of this class
		/// </summary>
		public bool Paused 
		{ 
			get { return CurrentState.Paused; } 
			set
			{
				// The pause flag is copied to both players so their state follows the board. The
				// players are not consulted when the flag is read back.
				CurrentState.Paused = value;
				FPlayerBlack.Paused = value;
				FPlayerWhite.Paused = value;
			}
		}
		/// <summary>
		/// Gets the reference of an object of class TSolvatoRateDie that stores the common player die of this class
		/// </summary>
		public TSolvatoRateDie RateDie 
		{ 
			get {return FRateDie;} 
		}
		/// <summary>
		/// Gets an object of type TSolvatoGameState, that returns the state of the game for valre or sets a new game state.
		/// </summary>
		public TSolvatoGameState GameState
		{ 
			get { return CurrentState.GameState; } 
			set { SetState(value); }
		}
		/// <summary>
		/// Gets the reference of an object of class TSolvatoBoardPlayer that stores the white player data of this class
		/// </summary>
		public TSolvatoBoardPlayer PlayerWhite 
		{ 
			get { return FPlayerWhite; } 
		}
		/// <summary>
		/// Gets the reference of an object of class TSolvatoBoardPlayer that stores the black player data of this class
		/// </summary>
		public TSolvatoBoardPlayer PlayerBlack 
		{ 
			get { return FPlayerBlack; } 
		}
		/// <summary>
		/// Gets or sets the reflect reference of a variable that stores the state of the board that defines reflected 
		/// (reversed) or not. This makes no efect if other player observe this board, but it makes to work in complementary
		/// position for that other player, since each player have the board for self sides.
		/// </summary>
		public bool Reflect
		{
			get { return FReflect; } 
			set
			{
				// The flag is kept both here and on the current position. Positions created later
				// get it from FReflect through the factory calls.
				FReflect = value;
				CurrentState.BoardPosition.Reflect = value;
			}
		}
		/// <summary>
		/// Gets the nomber of checkers that are on the required state. The state is an integer that must be between 0 and 25.
		/// </summary>
		/// <param name="aPos"> The state required must be between 0 and 25. 0 defines the blackbar and 26 defines the
		/// whitebar. Other values are for regular states. </param>
		/// <exception cref="RangeCheckedException">aPos Out of range.</exception>
		/// <returns> The number of checkers that are on the required state. The state is an integer that must be between 0 and 25.</returns>
		public int Checkers ( int aPos )
		{
			// Both accessors index from black's perspective, so the numbering follows black's
			// orientation whatever player is active.
			return CurrentState.BoardPosition[aPos,TSolvatoPlayerColor.pcBlack].Count;
		}
		/// <summary>
		/// Gets the color of the checkers that are on the required state. The state is an integer that must be between 0 and 25.
		/// </summary>
		/// <param name="aPos"> The state required must be between 0 and 27. 0 defines the black home, 26 defines black checkers on the black bar,
		/// 27 defines black checkers on the white bar. Other values are for regular states. </param>
		/// <exception cref="RangeCheckedException"> aPos out of range exception.</exception>
		/// <returns> The color of the checkers that are on the required state. Meaning pcWhite or pcBlack or pcNone</returns>
		public Ralvoro.Types.TSolvatoPlayerColor Colors ( int aPos )
		{ 
			return CurrentState.BoardPosition[aPos, TSolvatoPlayerColor.pcBlack].Color;
		}
		/// <summary>
		/// Receives a TBoardPosition instance and does an applay of the BoardPosition in FBoardState to aPosition.
		/// </summary>
		/// <param name="aPosition"> This is an inout parameter, on exit contain the result of the applay.</param>
		public void SetBoardPosition(ISolvatoBoardPosition aPosition)
		{ 
			// The current position is copied into the argument, so the argument is overwritten and
			// the board itself does not change.
			aPosition.Clone(CurrentState.BoardPosition);
		}
		/// <summary>
		/// ReadBoardPosition method take the current movement state or a target position from the interface
		/// and then does an applay and draw the positions of the players in the interface.
		/// </summary>
		public void ReadBoardPosition ()
		{
			// Entry 0 of the state list is read as the observed position. Only counts that differ
			// from the current board are copied over.
			ISolvatoBoardPosition TempBoardPosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
			TempBoardPosition.ReadState(FBoardStateList,0);
			int N;
			for ( int i = 0 ; i < 26 ; i++ )
			{
				N = TempBoardPosition[i,TSolvatoPlayerColor.pcWhite].Count;
				if (N != CurrentState.BoardPosition[i,TSolvatoPlayerColor.pcWhite].Count)
				{
					CurrentState.BoardPosition[i,TSolvatoPlayerColor.pcWhite].Count = N;
					// A point that gains checkers is given the active player's colour, because the
					// state list carries counts and not colours.
					if (N != 0)
						CurrentState.BoardPosition[i,TSolvatoPlayerColor.pcWhite].Color = ActivePlayerId;
					else
						CurrentState.BoardPosition[i,TSolvatoPlayerColor.pcWhite].Color = TSolvatoPlayerColor.pcNone;
				}
			}
			// Index 25 and index 0 are then forced to black and white. This overrides the
			// active-player colour given to them in the loop above.
			if (CurrentState.BoardPosition[25,TSolvatoPlayerColor.pcWhite].Count != 0)
				CurrentState.BoardPosition[25,TSolvatoPlayerColor.pcWhite].Color = TSolvatoPlayerColor.pcBlack;
			if (CurrentState.BoardPosition[0,TSolvatoPlayerColor.pcWhite].Count != 0)
				CurrentState.BoardPosition[0,TSolvatoPlayerColor.pcWhite].Color = TSolvatoPlayerColor.pcWhite;
		}
		/// <summary>
		/// Clones a TSolvatoBoard instance to other instance.
		/// </summary>
		/// <param name="aDest"> In parameter, Instance that is to be overwrited. </param>
		public void Clone (TSolvatoBoard aDest)
		{
			// Only the state that matters for display is copied. MoveNo, PrevBoardPosition,
			// FMaxSeconds and the rules instance stay as they are on aDest.
			aDest.CurrentState.Paused = Paused;
			aDest.FReflect = Reflect;
			FRateDie.Clone(aDest.FRateDie);
			CurrentState.BoardPosition.Clone(aDest.CurrentState.BoardPosition);
			FPlayerWhite.Clone(aDest.FPlayerWhite);
			FPlayerBlack.Clone(aDest.FPlayerBlack);
			aDest.CurrentState.ActivePlayerId = CurrentState.ActivePlayerId;
			aDest.CurrentState.GameState = CurrentState.GameState;
			aDest.CurrentState.CurrentSound = CurrentState.CurrentSound;
			// The change event of the destination fires, not the one of the source, so whoever
			// watches the copy gets notified.
			if (aDest.OnBoardChange != null) aDest.OnBoardChange();
		}
		/// <summary>
		/// ChangeCurrentPlayer method swaps from one player is current and other is not current for this object.
		/// </summary>
		public void ChangeCurrentPlayer()
		{
			// Any value other than white, including pcNone, hands the turn to white.
			if (CurrentState.ActivePlayerId == TSolvatoPlayerColor.pcWhite) 
				ActivePlayerId = TSolvatoPlayerColor.pcBlack;
			else
				ActivePlayerId = TSolvatoPlayerColor.pcWhite;
		}
		/// <summary>
		/// This function returns in parameter an object of class TSolvatoBoardPlayer, if it's call is made with parameter true
		/// it will return the current player, if it's make with false it will return the no current player.
		/// </summary>
		/// <param name="ReturnActivePlayer"> True if you want to return the current player, false if the other one.</param>
		/// <returns> Return an object of class TSolvatoBoardPlayer</returns>
		public TSolvatoBoardPlayer Player (bool ReturnActivePlayer)
		{
			if (ReturnActivePlayer)
			{
				if (CurrentState.ActivePlayerId == TSolvatoPlayerColor.pcWhite)
					return FPlayerWhite;
				return FPlayerBlack;
			}
			else
				if (CurrentState.ActivePlayerId == TSolvatoPlayerColor.pcWhite)
				return FPlayerBlack;
			return FPlayerWhite;
		}
		/// <summary>
		/// Is a method that does a equality check for all the properties contained in this clas some times to determine 
		/// if the TSolvatoBoard that invoke the method is equal to other passed as parameter. 
		/// </summary>
		/// <param name="aCopy"> The one that we want to check against the object that invoke method. </param>
		/// <returns> True if they are equals or false if not.</returns>
		public bool Equal (TSolvatoBoard aCopy)
		{
			// Reflect, MoveNo and CurrentSound are not compared. Two boards that differ only in
			// those count as equal.
			return	(CurrentState.Paused == aCopy.CurrentState.Paused)	
				 && FRateDie.Equal(aCopy.FRateDie)
				 && CurrentState.BoardPosition.Like(aCopy.CurrentState.BoardPosition)
				 && CurrentState.GameState == aCopy.CurrentState.GameState
				 && CurrentState.ActivePlayerId == aCopy.CurrentState.ActivePlayerId
				 && FPlayerWhite.Equal(aCopy.FPlayerWhite)
				 && FPlayerBlack.Equal(aCopy.FPlayerBlack);
		}
		/// <summary>
		/// Calculates the pips of the player indicated as parameter.
		/// </summary>
		/// <param name="aPlayerId"> The player of which desired to knows it's pips.</param>
		/// <returns> The pips of the player indicated as parameter.</returns>
		public int Pips (TSolvatoPlayerColor aPlayerId)
		{
			return CurrentState.BoardPosition.GetPips(aPlayerId);
		}
		/// <summary>
		/// The name of the method suggests what this do. If the bool StrongDice parameter is true and there is ambiguity
		/// about the applay of the current dice then the function return null, otherwise it finds the first simple applay
		/// and return this.
		/// </summary>
		/// <param name="aStrongDice">Determines if there is ambiguity or not about the aplicability of the current dice.</param>
		/// <returns> The applied move or null if no applayment was found.</returns>
		public TSolvatoMove FindAndApplyNextMoveAndDice(bool aStrongDice)
		{
			// SavedMove holds the final position of the first move found, so that later dice pairs
			// can be checked against it.
			ISolvatoBoardPosition SavedMove = null;
			TSolvatoMove res = null;

/* this loop was asign a die > sa_die then the first applay for bigger dice will happened, if this is ambiguity the run over
 * this loop breaks and returns null to indicate that the dice is not strong. */
			for (byte sa_die = 6 ; sa_die >= 1 ; sa_die--)
				for (byte su_die = sa_die ; su_die >= 1 ; su_die--)	// <sa_die The Aplicatibility works inversely half down state
				{
					TSolvatoMove move = FindMove(sa_die,su_die,CurrentState.ActivePlayerId,CurrentState.BoardPosition);
					if (move != null)
					{
						// The move is tried on a clone, so the board stays unchanged until a
						// single answer has been settled on.
						move.PositionBeforeMove = CurrentState.BoardPosition.Clone();
						ISolvatoBoardPosition FinalPos = CurrentState.BoardPosition.Clone();
						move.Applay(FinalPos);
						move.PositionAfterMove = FinalPos.Clone();
						if (res != null)
						{
							// A second matching pair marks both moves as ambiguous, but only the
							// first move found is returned.
							res.HasAlternativeDice = true;
							move.HasAlternativeDice = true;
							// In strong mode any second matching dice pair rejects the result. In
							// weak mode it is rejected only when the second pair leads to a
							// different final position.
							if (aStrongDice)
								return null;
							if (!SavedMove.Equal(FinalPos))	// if it's not a strong Dice, the two ends may be the same,
								return null; // in this case de move is conclusive.
						}
						else
						{
							SavedMove = FinalPos.Clone();
							res = move;
						}
					}
				}
			// Move numbering and the undo snapshot happen only when a move is actually applied, so
			// ResetMove reverts exactly one step.
			if(res != null)
			{
				res.MoveNo = CurrentState.MoveNo;
				// MoveNo is a byte, so it wraps back to 0 after 255 moves.
				CurrentState.MoveNo++;
				// store this board move for subsequent retraction
				CurrentState.PrevBoardPosition = CurrentState.BoardPosition.Clone();
				res.Applay(CurrentState.BoardPosition);
			}
			return res;
		}
		/// <summary>
		/// This static function returns an array with all posible movements from to end states, per given move dice of the required player
		/// </summary>
		/// <param name="aRulesType"> The kind of board rules. For example backgammon or longbackgammon </param>
		/// <param name="sBeginPosition">In parameter, The begin state of the applay of the move just in string form.</param>
		/// <param name="sEndPosition">In parameter, The end state of the applay of the move just in string form.</param>
		/// <param name="anActivePlayerId">In parameter, The player id that performs the move. For example: White or Black.</param>
		/// <returns>Return array with all posible movements from to end states, per given move dice. </returns>
		public static TSolvatoMove[] FindPossibleMoves( 
			RulesType aRulesType, 
			string sBeginPosition,
			string sEndPosition,
			TSolvatoPlayerColor anActivePlayerId)
		{
			ISolvatoRules rules;
			// Any value other than grtBackgammon selects long-backgammon rules.
			if (aRulesType == RulesType.grtBackgammon)
				rules = new TSolvatoBackgammonRules(); 
			else
				rules = new TSolvatoLongBackgammonRules();
			ISolvatoBoardPosition sBeginBoard = TSolvatoBoardPositionFactory.Create(aRulesType);
			ISolvatoBoardPosition sEndBoard = TSolvatoBoardPositionFactory.Create(aRulesType);
			sBeginBoard.StateString = sBeginPosition;
			sEndBoard.StateString = sEndPosition;

			System.Collections.ArrayList alist = new System.Collections.ArrayList();
			for (byte sa_die = 6 ; sa_die >= 1 ; sa_die--)
				for (byte su_die = sa_die ; su_die >= 1 ; su_die--)	// <sa_die The Aplicatibility works inversely half down state
				{
					// Unlike FindMove, this compares against one known end position and collects
					// every dice pair that matches, without choosing among them.
					TSolvatoMove move = rules.FindMove(sa_die,su_die,anActivePlayerId,sBeginBoard,sEndBoard);
					if (move != null)
					{
						alist.Add(move);
					}
				}
			return (alist.ToArray(typeof(TSolvatoMove)) as TSolvatoMove[]);
		}
		/// <summary>
		/// Determine which of two positions are better
		/// </summary>
		/// <param name="first_position">The first position passed as parameter</param>
		/// <param name="second_position">The second position passed as parameter</param>
		/// <param name="AnActivePlayerId">Player Id of the player</param>
		/// <returns>True if first player is better than second.</returns>
		private bool Better(ISolvatoBoardPosition first_position, ISolvatoBoardPosition second_position,TSolvatoPlayerColor AnActivePlayerId)
		{
			// Only checkers borne off are compared; the rest of the position is ignored. A tie
			// returns false.
			return (first_position.OffCheckersCount(AnActivePlayerId) > second_position.OffCheckersCount(AnActivePlayerId));
		}

		/// <summary>
		/// Finds the first move with the given dice that leads from a position to one of the possible states of the list.
		/// </summary>
		/// <param name="aDie1">First die</param>
		/// <param name="aDie2">Second die</param>
		/// <param name="anActivePlayerId">The player that performs the move</param>
		/// <param name="aPositionFrom">The position from which the move starts</param>
		/// <returns>The found move or null if there is none.</returns>
		private TSolvatoMove FindMove(byte aDie1, byte aDie2, TSolvatoPlayerColor anActivePlayerId, ISolvatoBoardPosition aPositionFrom)
		{
			// A single scratch position is reused for every list entry, and each ReadState
			// overwrites it.
			ISolvatoBoardPosition PossiblePosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
			// The list is searched in order and the first entry any move can reach wins, so the
			// order of the list decides between ambiguous ends.
			for (int i = 0 , FC = FBoardStateList.StateCount ; i < FC ; i ++)
			{
				PossiblePosition.ReadState(FBoardStateList, i);
				TSolvatoMove move = FRules.FindMove(aDie1,aDie2,anActivePlayerId,aPositionFrom,PossiblePosition);
				if (move != null)
					return move;
			}
			return null;
		}

		public TSolvatoMove FindAndApplyNextMove()
		{
			byte o_dado;
			byte u_dado;
			// Anything other than exactly two dice from the active player, for example before a
			// roll, yields no move.
			if (Player(true).GetDice(out o_dado,out u_dado) != 2)
				return null;
			TSolvatoMove mv = FindMove (o_dado,u_dado,CurrentState.ActivePlayerId,CurrentState.BoardPosition);
			if (mv != null)
			{
				mv.MoveNo = CurrentState.MoveNo;
				CurrentState.MoveNo++;
				// store this board move for subsequent retraction
				CurrentState.PrevBoardPosition = CurrentState.BoardPosition.Clone();
				mv.PositionBeforeMove = CurrentState.BoardPosition.Clone();
				mv.Applay(CurrentState.BoardPosition);
				mv.PositionAfterMove = CurrentState.BoardPosition.Clone();
				return mv;
			}
			else // there is not a simple move for the actives dice, may be it is a dar_o or other incompleted move.
			{
				// This is a dice-only move with no checker steps. It is built here only to ask the
				// rules whether anything is still playable.
				mv = new TSolvatoMove(o_dado,u_dado,CurrentState.ActivePlayerId);
				if (FRules.StillCanDoMovement (mv,CurrentState.BoardPosition))
					return null;	// defines a active mov in any of the three posible ways
				else	// This case may be for Dar_o moves
				{
					// With no legal play left, the move is accepted as a pass only if the board
					// matches the state list, so the position has not changed.
					if (BoardPositionChanged ())
						return null;
					else
					{
						// A pass still takes a move number and an undo snapshot, the same as a
						// real move.
						mv.MoveNo = CurrentState.MoveNo;
						CurrentState.MoveNo++;
						// store this board move for subsequent retraction
						CurrentState.PrevBoardPosition = CurrentState.BoardPosition.Clone();
						return mv;
					}
				}
			}
		}
		
		private bool BoardPositionChanged ()
		{
			// Creates a new instance for posible posisiones to desnt change the original,
			// this will be discarted when end the function.
			ISolvatoBoardPosition PossiblePosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
			for (int i = 0 , FC = FBoardStateList.StateCount ; i < FC ; i ++)
			{
				// Cicles throug all states in possible posisitions that can be accesed by Blak player
				PossiblePosition.ReadState(FBoardStateList, i);	
				// This returns true as soon as any one entry differs from the board. It returns
				// false only when every entry matches, including when the list is empty.
				if (!CurrentState.BoardPosition.Like(PossiblePosition))
					return true;
			}
			return false; // current position is in possible posisitions pool, so return false to indicate do not changed.
		}
		public bool CheckBoardPositionConfirmity()
		{
			ISolvatoBoardPosition PossiblePosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
			// Entry 0 is compared as the board is, and then with Reflect toggled. If neither
			// matches, Reflect is put back to its starting value.
			PossiblePosition.ReadState(FBoardStateList,0);
			bool res = CurrentState.BoardPosition.Like(PossiblePosition);
			if (!res) // intent check for use in a rotated way
			{
				// On success, the toggled Reflect stays on the board and on the current position.
				Reflect = !Reflect;
				PossiblePosition.Reflect = Reflect;
				PossiblePosition.ReadState(FBoardStateList,0);
				res = CurrentState.BoardPosition.Like(PossiblePosition);
				if (!res)
					Reflect = !Reflect;
			}
			return res;
		}
		
		/// <summary>
		/// See "Match and Move" above reffered document for the meaning of this words, the Backgammon notion of glmon, 
		/// </summary>
		/// <param name="forPlayerId"> The player as which to determinate if is a gammon or not </param>
		/// <returns>
		/// True if the player reffered as parameter in forPlayerId made a gammon
		/// </returns>
		public bool IsGammon ( TSolvatoPlayerColor forPlayerId)
		{
			// This counts as a gammon when the given player has borne off no checkers at all.
			return CurrentState.BoardPosition.OffCheckersCount(forPlayerId) == 0;
		}
		
		/// <summary>
		/// See "Match and Move" above reffered document for the meaning of this words, the Backgammon notion of glmon, 
		/// wich is a compound notion derived from to "gammon"
		///
		/// Is not realy usefull when this is a long backgammon, because the nackgammon notion is determinated on the 
		/// terminus of the game not in the way it ends. When this class is used with other notion that backgammon it should
		/// be redefined as a virtual function. Here it is implemented in the backgammon way, because GOG and this implementation
		/// make all thinks backgammon.
		/// </summary>
		/// <param name="forPlayerId"> The player as which to determinate if is a backGammon or not </param>
		/// <returns>
		/// True if the player reffered as parameter in forPlayerId made a backgammon
		/// </returns>
		public bool IsBackgammon (TSolvatoPlayerColor forPlayerId)
		{
			if (!IsGammon(forPlayerId))
				return false;
			// Indexes 0 to 6 are read from forPlayerId's own perspective. Any checker there, on
			// top of the gammon condition, makes it a backgammon.
			for (int i = 6 ; i >= 0 ; --i)
				if (CurrentState.BoardPosition[i,forPlayerId].Count != 0)
					return true;
			return false;
		}

		/// <summary>
		/// Resets the last move by reverting the board position to the previous value and decrementing the move number.
		/// </summary>
		public void ResetMove()
		{
			if(CurrentState.PrevBoardPosition != null)
			{
				// The saved snapshot replaces the board by reference and is then dropped, so only
				// one step can be undone. A second call does nothing.
				CurrentState.BoardPosition = CurrentState.PrevBoardPosition;
				CurrentState.PrevBoardPosition = null;
				// MoveNo is a byte, so undoing at 0 wraps it to 255.
				--CurrentState.MoveNo;
			}
		}

		/// <summary>
		/// TSolvatoEvent declaration, This event will be triggered when a board changes 
		/// through the calling of <summary>TSolvatoBoard.Clone(TSolvatoBoard aDest) </summary>
		/// </summary>
		public event TSolvatoEvent OnBoardChange;
		/// <summary>
		/// Gets the reference of a variable that stores the move number, so you can play "back" 
		/// to the start of the match.
		/// </summary>
		public byte CurrentMoveNo { get { return CurrentState.MoveNo; }	}

		#region ISolvatoSerializableObject Members
		private void SetState(TSolvatoGameState aState)
		{
			// PrevState records the old state only on a real change. Setting the same state twice
			// keeps the earlier previous state, so RollbackGameState still reaches it.
			if(CurrentState.GameState != aState)
				PrevState.GameState = CurrentState.GameState;
			CurrentState.GameState = aState;
			switch (CurrentState.GameState)
			{
				case TSolvatoGameState.gsGameBegin: // FOR TBzEndGameEventArgs
				{
					RateDie.InitRateDie();
					FPlayerWhite.PlayerState = TSolvatoPlayerState.psInit;
					FPlayerBlack.PlayerState = TSolvatoPlayerState.psInit;
					break;
				}
				// Cancelling and starting a match both reset to the rules' start position. The
				// constructor's gsCanceled assignment skips this because it bypasses SetState.
				case TSolvatoGameState.gsCanceled:
				case TSolvatoGameState.gsMatchBegin:
				{
					RateDie.InitRateDie();
					CurrentState.BoardPosition = FRules.StartPosition();
					FPlayerWhite.PlayerState = TSolvatoPlayerState.psIdle;
					FPlayerBlack.PlayerState = TSolvatoPlayerState.psIdle;
					CurrentState.MoveNo=0;
					break;
				}
				case TSolvatoGameState.gsCoinToss:
				{
					FPlayerWhite.PlayerState = TSolvatoPlayerState.psCoinToss;
					FPlayerBlack.PlayerState = TSolvatoPlayerState.psCoinToss;
					CurrentState.MoveNo=0;
					break;
				}
				case TSolvatoGameState.gsChoicePlay:
				{
					// From here on, the cases set the players through Player(true/false), so
					// ActivePlayerId must already be set before the state changes.
					Player(true).PlayerState = TSolvatoPlayerState.psChoicePlay;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsChoicedToPlay:
				{
					Player(true).PlayerState = TSolvatoPlayerState.psChoicedToPlay;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsChoiceToPass:
				{
					Player(true).PlayerState = TSolvatoPlayerState.psChoiceToPass;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsStartClockWhite:
				{
					Player(true).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					Player(false).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitWhiteClock;
					break;
				}
				case TSolvatoGameState.gsStartClockBlack:
				{
					Player(true).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					Player(false).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitBlackClock;
					break;
				}
				case TSolvatoGameState.gsStartDoubleDice:
				{
					Player(true).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					Player(false).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitDoubleDice;
					break;
				}
				case TSolvatoGameState.gsStartGetTiming:
				{
					Player(true).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					Player(false).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitGetTiming;
					// Both timing states advance MoveNo without applying a move, so the timing
					// step takes a move number.
					CurrentState.MoveNo++;
					break;
				}
				case TSolvatoGameState.gsEndStartGetTiming:
				{
					Player(true).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					Player(false).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitDeclineTiming;
					CurrentState.MoveNo++;
					break;
				}
				case TSolvatoGameState.gsStartWaitNextMove:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitNextMove;
					Player(false).ClearDice();
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsStartWaitNextMoveReport:
				{
					Player(true).PlayerState = TSolvatoPlayerState.psWaitNextRoll;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsEndGammonGo:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psEndGammonGo;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitEndReport;
					break;
				}
				case TSolvatoGameState.gsEndGameGo:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psEndGameGo;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitEndReport;
					break;
				}
				case TSolvatoGameState.gsEndBackgammonGo:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psEndBackgammonGo;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitEndReport;
					break;
				}
				case TSolvatoGameState.gsOfferDouble:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psOfferDouble;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitDoubleChoice;
					break;
				}
				case TSolvatoGameState.gsStartWhiteEndGameCalc:
				{
					// The board is emptied, so the pip values set after the switch are those of an
					// empty board.
					CurrentState.BoardPosition.ClearBoard();
					Player(true).PlayerState = TSolvatoPlayerState.psWhiteEndGameCalc;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsChoicedToDouble:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psWaitPlayToDoubleChoice;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitStatusReport;
					break;
				}
				case TSolvatoGameState.gsChoicePlayToDouble:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psChoicePlayToDouble;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitDoubleChoice;
					break;
				}
				case TSolvatoGameState.gsChoicePassToDouble:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psChoicePassToDouble;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitDoubleChoice;
					break;
				}
				case TSolvatoGameState.gsEndMatchGo:
				{
					Player(true).ClearDice();
					Player(true).PlayerState = TSolvatoPlayerState.psEndMatchGo;
					Player(false).PlayerState = TSolvatoPlayerState.psWaitEndReport;
					break;
				}
			}
			// Pips are recomputed on every state change, including states that leave the board
			// untouched.
			FPlayerWhite.Pips = CurrentState.BoardPosition.GetPips(FPlayerWhite.PlayerId);
			FPlayerBlack.Pips = CurrentState.BoardPosition.GetPips(FPlayerBlack.PlayerId);
		}

		/// <summary>
		/// Gets the short state string, id est the position of the cheecers on the board on a short form.
		/// </summary>
		/// <value>The short state string.</value>
		public string ShortPositionString
		{
			get 
			{
				string res = "";
				// Each of the 26 points becomes one letter. Black is uppercase and white is
				// lowercase, offset by the count: a point with 3 black checkers is 'D', and an
				// empty point is 'A'. Two 'A's are appended after them.
				for (int i = 0 ; i < 26 ; ++i)
				{
					if (CurrentState.BoardPosition[i,Ralvoro.Types.TSolvatoPlayerColor.pcBlack].Color == TSolvatoPlayerColor.pcBlack)
						res += (char) ('A' + CurrentState.BoardPosition[i,Ralvoro.Types.TSolvatoPlayerColor.pcBlack].Count);
					else if (CurrentState.BoardPosition[i,Ralvoro.Types.TSolvatoPlayerColor.pcBlack].Color == TSolvatoPlayerColor.pcWhite)
						res += (char) ('a' + CurrentState.BoardPosition[i,Ralvoro.Types.TSolvatoPlayerColor.pcBlack].Count);
					else
						res += 'A';
				}
				res += "AA";
				return res;
			}
		}

		/// <summary>
		/// Gets or sets the complete state string, including dice and position, of the board
		/// </summary>
		public string PositionString
		{
			get { return FRateDie.StateString + CurrentState.BoardPosition.StateString; }
			set 
			{
				// The first 4 characters belong to the doubling die and the rest to the position.
				// Any string shorter than 4 is ignored without notice.
				if (value.Length < 4)
					return;
				FRateDie.StateString = value.Substring(0,4);
				CurrentState.BoardPosition.StateString = value.Substring(4);
			}
		}

		/// <summary> Defines the Maximum time for this particular match 
		/// (in seconds) </summary>
		public short MaxSeconds 
		{ 
			get { return FMaxSeconds; }
			set 
			{
				FMaxSeconds = value;
				FPlayerBlack.MaxSeconds = value;
				FPlayerWhite.MaxSeconds = value;
			}
		}

		/// <summary>	This members are to be seted when a sound should be played 
		/// and has an status of None when no sound should be played, even is not dumped </summary>
		public TSolvatoSound CurrentSound 
		{ 
			get { return CurrentState.CurrentSound; }
			set { CurrentState.CurrentSound = value; }
		}
		/// <summary>Returns the Board State List Reference </summary>
		public TSolvatoStateList BoardStateList
		{
			get { return FBoardStateList; }
		}

		/// <summary>
		/// Defines and instanciates (in its case) a new OnGoTournamentRules, 
		/// wich is supposed to have defined all the moving rules.
		/// </summary>
		public RulesType RulesType
		{
			get 
			{
				// Any rules instance that is not backgammon, including a null one, is reported as
				// long backgammon.
				if (FRules is TSolvatoBackgammonRules)	// returns the backgammon rules if is a backgammon rule
					return RulesType.grtBackgammon;
				return RulesType.grtLongBackgammon; // retuns LongBackgammon as default
			}
			set
			{
				RulesType aRulesType = value;
				// A value that is neither known type keeps the old rules, but the position is
				// still replaced.
				switch (aRulesType) // used for load the rules, acording to the address of the type of rules
				{
					case RulesType.grtBackgammon: // in case we whant a backgammon class of rules for the game
						FRules = new TSolvatoBackgammonRules(); // instanciates backgammon rules
						break;
					case RulesType.grtLongBackgammon: // in case we whant a long backgammon (standart gog)
						FRules = new TSolvatoLongBackgammonRules(); // instanciates lomg backgammon rules
						break;
				} // when the backgammon rule type is assigned we need to update posation, Even if is starting posation
				// Changing the rules always discards the current position for an empty one of the
				// new type.
				CurrentState.BoardPosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType,FReflect);
			}
		}
		/// <summary>
		/// Returns the ISolvatoRules instance for this boards
		/// </summary>
		public ISolvatoRules Rules 
		{
			get { return FRules; }
		}
		/// <summary>
		/// Returns the amount of checkers off the board of a requested player.
		/// </summary>
		/// <param name="aPlayerId">Player id or color</param>
		public int CheckersOff(Ralvoro.Types.TSolvatoPlayerColor aPlayerId)
		{
			return CurrentState.BoardPosition.OffCheckersCount(aPlayerId);
		}
		/// <summary>
		/// Returns the amount of checkers on the board of a requested player.
		/// </summary>
		/// <param name="aPlayerId">Player id or color</param>
		/// <returns></returns>
		public int CheckersOnBoard(Ralvoro.Types.TSolvatoPlayerColor aPlayerId)
		{
			// This assumes 15 checkers per player.
			return (15-CurrentState.BoardPosition.OffCheckersCount(aPlayerId));
		}

		private class BoardState
		{
			public ISolvatoBoardPosition PrevBoardPosition;
			public ISolvatoBoardPosition BoardPosition;
			public TSolvatoGameState GameState;
			public TSolvatoPlayerColor ActivePlayerId;
			public bool Paused;
			public byte MoveNo;
			public TSolvatoSound CurrentSound;

			public void CopyTo(BoardState aNewCopy)
			{
				// PrevBoardPosition is not copied, so a copy carries no undo step.
				aNewCopy.BoardPosition = BoardPosition.Clone();
				aNewCopy.GameState = GameState;
				aNewCopy.ActivePlayerId = ActivePlayerId;
				aNewCopy.Paused = Paused;
				aNewCopy.MoveNo = MoveNo;
				aNewCopy.CurrentSound = CurrentSound;
			}

		}
		private BoardState CurrentState = new BoardState();
		private BoardState PrevState = new BoardState();
		public void RollbackGameState()
		{
			// This goes through SetState, so the player states and side effects of the previous
			// state are applied again, and PrevState is updated in turn.
			GameState = PrevState.GameState;
		}


		/// <summary>
		/// Serialize a gSolvatoBoard to a Stream that must be Open on account access to avoid to collide with other
		/// opened streams on the same account.
		/// </summary>
		/// <param name="writer"> In parameter, is the stream writer that indicates where we whant to send SolvatoBoard. </param>
		public void Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(FReflect);
			writer.Write((byte)CurrentState.ActivePlayerId);
			writer.Write(CurrentState.Paused);
			writer.Write(CurrentState.MoveNo);
			writer.Write(FMaxSeconds);
			writer.Write((byte)CurrentState.GameState);
			FRateDie.Serialize(writer);
			// The reader always expects two positions, so a missing undo snapshot is filled with a
			// copy of the current board before writing. This also sets it on this board.
			if (CurrentState.PrevBoardPosition == null)
				CurrentState.PrevBoardPosition = CurrentState.BoardPosition.Clone();
			CurrentState.PrevBoardPosition.Serialize(writer);
			CurrentState.BoardPosition.Serialize(writer);
			FPlayerWhite.Serialize(writer);
			FPlayerBlack.Serialize(writer);
		}

		/// <summary>
		/// DeSerialize a gSolvatoBoard to a Stream that must be Open on account access to avoid to collide with other
		/// opened streams on the same account.
		/// </summary>
		/// <param name="reader"> In parameter, is the stream reader that load the increment of gSolvatoBoard. </param>
		public void Deserialize(System.IO.BinaryReader reader)
		{
			FReflect = reader.ReadBoolean();
			CurrentState.ActivePlayerId = (TSolvatoPlayerColor) reader.ReadByte();
			CurrentState.Paused = reader.ReadBoolean();
			CurrentState.MoveNo = reader.ReadByte();
			// The fields must be read in the same order and width as Serialize writes them: bool,
			// byte, bool, byte, Int16, byte, then the die, both positions and both players.
			FMaxSeconds = reader.ReadInt16();
			CurrentState.GameState = (TSolvatoGameState) reader.ReadByte();
			FRateDie.Deserialize(reader);
			// The previous position is created without FReflect, unlike the positions made
			// elsewhere. It uses whatever rules this board has, which must match the sender's.
			CurrentState.PrevBoardPosition = TSolvatoBoardPositionFactory.Create(Rules.RulesType);
			CurrentState.PrevBoardPosition.Deserialize(reader);
			CurrentState.BoardPosition.Deserialize(reader);
			FPlayerWhite.Deserialize(reader);
			FPlayerBlack.Deserialize(reader);
		}
		#endregion

		/// <summary>
		/// Returns true, if every player's piece is in the home.
		/// </summary>
		/// <returns></returns>
		internal bool CannotMovingFromBar()
		{
			// This returns true only when the active player has a checker on index 0 and the
			// opponent holds 2 or more checkers on each of indexes 19 to 24 from its own
			// perspective.
			if(CurrentState.BoardPosition[0,ActivePlayerId].Count == 0)
				return false;
			for(int i=19; i <= 24; i++ )
			{
				if(CurrentState.BoardPosition[i,PassivePlayerId].Color != PassivePlayerId || CurrentState.BoardPosition[i,PassivePlayerId].Count < 2)
					return false;
			}
			return true;
		}
	}
}
