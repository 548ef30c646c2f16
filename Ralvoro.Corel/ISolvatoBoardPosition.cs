using System;
using Ralvoro.Types;
using Ralvoro.Interfaces;

namespace Ralvoro.Corel
{

	/// <summary>
	/// Interface that defines the abstract methods related with a Board Position
	/// 
	/// </summary>
	public interface ISolvatoBoardPosition : ISolvatoSerializableObject
	{
		/// <summary>
		/// Get or set the reflect reference that contains the value that defines the boardPosition acording to
		/// the reflect (reversed) property of the board is or not true. 
		/// </summary>
		bool Reflect
		{
			get; set;
		}

		/// <summary>
		/// Main Data that represents the Insex operator for accesing the position array 
		/// checkers in its proper player game context and checking index come of rankg in this context.
		/// </summary>
		TSolvatoCheckerPosition this [int aPos , TSolvatoPlayerColor aPlayerId]
		{
			get;
		}

		/// <summary>
		/// ApplayMovement is a method that receives a change state on the board,
		/// aPlayerId identifies the player that perform the movement, aMoveFrom is the initial 
		/// FBoardState index and aMoveTo is the End FBoardState index.
		/// </summary>
		/// <param name="aMoveFrom"> The start position for the aplay </param>
		/// <param name="aMoveTo"> End position for the applay </param>
		/// <param name="aPlayerId"> Player Id that defines the perspective of the movement </param>
		/// <returns> Return true if the applay was correct (the movement was valid), false if not </returns>
		bool ApplayMovement (int aMoveFrom , int aMoveTo , TSolvatoPlayerColor aPlayerId);
	
		/// <summary>
		/// Clear is a method that clears the board. Clear the FBoardState casting it to a bool array.
		/// This way, is easy and efetive to clear the board.
		/// </summary>
		void ClearBoard ();
	
		/// <summary>
		/// Clone is a method that clone the current class to return a reference to None.
		/// </summary>
		///<returns> Return a ISolvatoBoardPosition clone of current instance </returns>
		ISolvatoBoardPosition Clone();

		/// <summary>
		/// This clone method clone the state of current object (TSolvatoBoardPosition) to a new object of the same kind (TSolvatoBoardPosition). 
		/// </summary>
		/// <param name="aCopy"> In parameter of the clone method. We use to send back a the refferenece to a new instance of the class </param>
		void Clone(ISolvatoBoardPosition aCopy);

		/// <summary>
		/// ReadState is a method that read the board from the list of possible states for this board,
		/// then an Index is requiered to read the state.
		/// </summary>
		/// <param name="fStates"> In parameter, A reference to the list of BoardState structure. </param>
		/// <param name="anIndex"> In parameter, A Zero base referened index to the state to be readed. </param>
		void ReadState (TSolvatoStateList fStates ,  int anIndex ) ;
		
		/// <summary>
		/// This method Calculates the pips of a player. 
		/// </summary>
		/// <param name="aPlayerId"> The TSolvatoPlayerColor (preferable) to reffer to the player to calculate is pips </param>
		/// <returns> Returns the pips of the the player as an integer </returns>
		int GetPips (TSolvatoPlayerColor aPlayerId);
	
		/// <summary>
		/// This method Calculates the pips of a player. 
		/// </summary>
		/// <param name="aPlayerId"> The TSolvatoPlayerColor (preferable) to reffer to the player to calculate is off players quantity </param>
		/// <returns> Returns the off chekers quantity of the the player as an integer </returns>
		int OffCheckersCount(TSolvatoPlayerColor aPlayerId);

		/// <summary>
		/// Like is a method that check if this position has equal pips positions than other. 
		/// This method check and returns true for positionEquality that is false for ObjectEquality.	
		/// </summary>
		/// <param name="anOtherBoard"> In parameter, the other position to evaluate for the equality. </param>
		/// <returns> Return true if the current position has equal pips positions than the other </returns>
		bool Like(ISolvatoBoardPosition anOtherBoard);
		/// <summary>
		/// Equal is a method that check if this position is equal to other.
		/// The return value for a test of this type will return true in positivity to
		/// objectEquality and false for positionEquality.
		///
		/// This method is for checking purpouses for instances like, ISolvatoBoardPosition anOtherBoard,  are not equal.		
		/// </summary>
		/// <param name="anOtherBoard"> In parameter, the other position to evaluate for the equality. </param>
		/// <returns> Return true if the current position has equal pips positions than the other and
		/// also it is just the same object. It is the exception of Reference Equality </returns>
		bool Equal(ISolvatoBoardPosition anOtherBoard);
		/// <summary>
		/// AbsEqual is a method that compare two object positions to returns true
		/// if the board are not only content equals but are also reference equals.
		/// </summary>
		/// <param name="anOtherBoard"> In parameter, the other position to evaluate for the absolute equality. </param>
		/// <returns></returns>
		bool AbsEqual(ISolvatoBoardPosition anOtherBoard);
	
		/// <summary>
		/// Get or set the current state of the board Position in a string form.
		/// </summary>
		string StateString { get; set; }

		/// <summary>
		/// Determine if there is any check in the upper bar of black player when the player id is black
		/// or stwhiter player if the player id is white
		/// </summary>
		/// <param name="aPlayerId"></param>
		/// <returns></returns>
		bool HasCheckerInBar(TSolvatoPlayerColor aPlayerId);
	}
}
