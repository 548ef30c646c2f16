/*
 * Parses SGF-style text into a match tree of games, moves, attributes and values. TSgfMatchParser
 * reads the text one character at a time as a state machine. '(' opens a game, ';' opens a move, a
 * name before '[' opens an attribute, and each bracketed text becomes a value. The Cur* fields
 * hold the open object at each level, so every new item is added under the one opened before it.
 * Names are upper-cased when stored and when looked up, which makes lookups case-insensitive.
 */
using System;
using System.Collections;

namespace Ralvoro.FileFormats.Sgf
{
	public class TSgfMove
	{
		private Hashtable FAttributes = new Hashtable();
			
		internal TSgfMove()
		{
		}

		/// <summary>
		/// A repeated name returns the existing attribute, so values parsed for it later are added
		/// to the same object.
		/// </summary>
		public TSgfAttribute AddAttribute(string aName)
		{
			aName = aName.ToUpper();
			if(!FAttributes.Contains(aName))
				FAttributes[aName] = new TSgfAttribute(aName); 
			return FAttributes[aName] as TSgfAttribute;
		}

		public TSgfAttribute this[string aName]
		{
			get
			{
				aName = aName.ToUpper();
				if(FAttributes.Contains(aName))
					return FAttributes[aName] as TSgfAttribute;
				else
					return null;
			}
		}

		public int AttributeCount
		{
			get
			{
				return FAttributes.Count;
			}
		}
	}

	public class TSgfValue
	{
		private string FName;
		private string FValue;

		internal TSgfValue(string aName, string aValue)
		{
			FName = aName.ToUpper();
			FValue = aValue;
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		public string Value
		{
			get
			{
				return FValue;
			}
		}
	}

	public class TSgfGame
	{
		private ArrayList FMoves = new ArrayList();

		internal TSgfGame()
		{
		}

		public TSgfMove AddMove()
		{
			TSgfMove lMove = new TSgfMove();
			FMoves.Add(lMove);
			return lMove;
		}

		public int MoveCount
		{
			get
			{
				return FMoves.Count;
			}
		}

		/// <summary>
		/// An index outside 0..MoveCount-1 returns null rather than throwing.
		/// </summary>
		public TSgfMove this[int index]
		{
			get
			{
				if((index>=0)&&(index < MoveCount))
					return FMoves[index] as TSgfMove;
				else
					return null;
			}
		}

	}

	public class TSgfMatch
	{
		private ArrayList FGames = new ArrayList(); 

		internal TSgfMatch()
		{

		}

		public TSgfGame AddGame()
		{
			TSgfGame lGame = new TSgfGame();
			FGames.Add(lGame );
			return lGame ;
		}

		public int GameCount
		{
			get
			{
				return FGames.Count;
			}
		}

		/// <summary>
		/// An index outside 0..GameCount-1 returns null rather than throwing.
		/// </summary>
		public TSgfGame this[int index]
		{
			get
			{
				if((index>=0)&&(index < GameCount))
					return FGames[index] as TSgfGame;
				else
					return null;
			}
		}
	}

	public class TSgfUtils
	{
		public static string PositionToSgfString(string aPositionString)
		{
			return aPositionString;
		}
	}

	public class TSgfMatchParser
	{
		private int CurrentGameNo;
		/// <summary>
		/// Each helper below adds to the object one level up, which the state order guarantees is
		/// already set.
		/// </summary>
		private TSgfMatch CurMatch;
		private TSgfGame CurGame;
		private TSgfMove CurMove;
		private TSgfAttribute CurAttr;
		private TSgfValue CurValue;

		private void NewGame(ref string aStr)
		{
			CurrentGameNo++;
			aStr = "";
			CurGame = CurMatch.AddGame();
		}

		private void NewMove(ref string aStr)
		{
			aStr = "";
			CurMove = CurGame.AddMove();
		}

		private void NewParameter(ref string aStr)
		{
			CurAttr = CurMove.AddAttribute(aStr);
			aStr = "";
		}

		private void NewAttributValue(ref string aStr)
		{
			CurValue = CurAttr.AddValue(aStr);
			aStr = "";
		}

		public TSgfMatch Parse(string aStr)
		{
			string lStr = "";
			// State 1 is outside a game, 2 follows '(', 3 reads an attribute name, 4 reads a
			// value, and 6 follows a closing ']'.
			int lState = 1;

			// Every reference is reset, so one parser instance can parse several strings in turn.
			CurrentGameNo = 0;
			CurMatch = new TSgfMatch();
			CurGame = null;
			CurMove = null;
			CurAttr = null;
			CurValue = null;

			for(int i=0; i<aStr.Length; i++)
			{
				char lChr;
				lChr = aStr[i];
				switch (lChr)
				{
					case '\\' : 
						if(lState == 6)
						{
							lStr = ""+lChr;
							lState = 3;
						}
						else
						{
							lStr += lChr;
						}
						break;
					case '(' :
						switch(lState)
						{
							case 1 :
							{
								NewGame(ref lStr);								
								lState = 2;
								break;
							}
							default :
								lStr += lChr;
								break;
						}

						break;

					case ';' :
						switch(lState)
						{
							case 2 :
								NewMove(ref lStr);								
								lState = 3;
								break;
							case 5 :
							case 6 :
								NewMove(ref lStr);								
								lState = 3;
								break;
							default :
								lStr += lChr;
								break;
						}
						break;

					case '[' :
						switch(lState)
						{
							case 3 :
								NewParameter(ref lStr);								
								lState = 4;
								break;
							// A second '[' right after ']' opens another value for the same
							// attribute, as in "AB[x][y]".
							case 6 :
								lStr = "";
								lState = 4;
								break;
							default :
								lStr += lChr;
								break;
						}
						break;
					case ']' :
						if((lState == 4)||(lState == 5))
						{
							NewAttributValue(ref lStr);
							lState = 6;
						}
						else
						{
							lStr += lChr;							
						}
						break;

					case ')' :
						// ')' ends the game only after a name or a closed value, and the next '('
						// then opens a new game.
						if((lState == 3) || (lState == 6))
						{
							lState = 1;
						}
						else
						{
							lStr += lChr;
						}
						break;

					// Line breaks are dropped in every state, including inside values.
					case '\r' :
						break;

					case '\n' :
						break;

					default :
						// Whitespace before, after or between attribute names is skipped, so it
						// never becomes part of a name.
						if(char.IsWhiteSpace(lChr) && (lState == 3 || lState == 6))
							break;
						// The first non-space character after ']' starts the next attribute name.
						if(lState == 6)
						{
							lStr = ""+lChr;
							lState = 3;
						}
						else
						{
							lStr += lChr;
						}
						break;
				}
			}
			return CurMatch;
		}
	}

	public class TSgfAttribute
	{
		private string FName;
		private Hashtable FValues = new Hashtable();


		internal TSgfAttribute(string aName)
		{
			FName = aName.ToUpper();
		}

		/// <summary>
		/// Text before the first ':' becomes the upper-cased value name, so "xy:12" gives name "XY"
		/// and value "12"; text with no colon is stored under "".
		/// </summary>
		public TSgfValue AddValue(string aStr)
		{
			string lName = "";
			string lValue = aStr;
			if(aStr.IndexOf(':') != -1)
			{
				lName = aStr.Substring(0,aStr.IndexOf(':')).ToUpper();
				lValue = aStr.Substring(aStr.IndexOf(':')+1);
			}
			TSgfValue lValueObj = new TSgfValue(lName,lValue);
			// A repeated name replaces the earlier value, so ValueCount counts distinct names.
			FValues[lName] = lValueObj;
			return lValueObj;
		}

		public int ValueCount
		{
			get
			{
				return FValues.Count;
			}
		}

		public TSgfValue this[string aName]
		{
			get
			{
				aName = aName.ToUpper();
				if(FValues.ContainsKey(aName))
				{
					return FValues[aName] as TSgfValue;
				}
				else
				{
					return null;
				}
			}
		}

		public string Name
		{
			get
			{
				return FName;
			}
		}

		/// <summary>
		/// Returns the value stored without a "name:" prefix, or "" if there is none.
		/// </summary>
		public string DefaultValue
		{
			get
			{
				TSgfValue lValue = this[""];
				if(lValue != null)
					return lValue.Value ;
				else
					return "";
			}
		}
	}
}
