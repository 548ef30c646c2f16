/*
 * Holds one turn: the two dice and up to four single-checker movements, each bound to a die slot.
 * InitDice fills the four die slots from the pair, giving four for doubles and two plus zeros
 * otherwise. AddMovement binds a movement to the first empty slot whose die equals the distance,
 * then OrderMovements sorts the filled slots by source point and carries the dice along. Clone and
 * Equal work slot by slot, Applay replays the movements on a board, and ToString prints points
 * mirrored as 25 minus the index.
 */
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	public class TSolvatoMove
	{
        protected byte         Die1;
        protected byte         Die2;
        protected TSolvatoPlayerColor FPlayerColor;
        private TSolvatoMovement[]           FMovements = new TSolvatoMovement[4];
		/// <summary>
		/// Die value per slot, kept parallel to FMovements; 0 marks a slot that takes no movement.
		/// </summary>
		public int[]			FDice = new int[4];
        public int				MoveNo;
        public ISolvatoBoardPosition PositionBeforeMove = null;
        public ISolvatoBoardPosition PositionAfterMove = null;
        public bool HasAlternativeDice = false;

        /// <summary>
        /// Swaps filled slots so sources ascend, moving each die with its movement. For example,
        /// movements from 13 and 8 end up as 8 then 13. Empty slots are never moved or compacted.
        /// </summary>
        private void OrderMovements()
        {
            for (int i=0;i<3;i++)
            {
                for (int j=i+1;j<4;j++)
                {
                        if ((!FMovements[i].IsEmpty)&& (!FMovements[j].IsEmpty))
                        {
                            if (FMovements[i].MoveFrom>FMovements[j].MoveFrom)
                            {
                                TSolvatoMovement tmpMovement = FMovements[i];
                                int      tmpDie      = FDice[i];
                                FMovements[i]			= FMovements[j];
                                FDice[i]			= FDice[j];
                                FMovements[j]			= tmpMovement;
                                FDice[j]			= tmpDie;
                            }
                        }
                }
            }
        }
        public TSolvatoMove(byte aDie1, byte aDie2, TSolvatoPlayerColor aColor)
        {
            Die1          = aDie1;
            Die2          = aDie2;
            FPlayerColor  = aColor;
            for (int i=0;i<4;i++)
            {
                FMovements[i] = new TSolvatoMovement();
            }
            InitDice();
        }

        public int MovementCount
        {
            get
            {
                int result=0;
                for (int i=0; i<4; i++)
                {
                    if (!FMovements[i].IsEmpty) result++;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns null for an index outside 0..3.
        /// </summary>
        public TSolvatoMovement Movement(int anIndex)
        {
            if ((anIndex>=0)&&(anIndex<=3)&&(FMovements[anIndex]!=null))
            {
                return FMovements[anIndex];
            }
            else return null;
        }
        /// <summary>
        /// 1-based: 1 and 2 give the dice, anything else 0.
        /// </summary>
        public byte GetDie(int aNo)
        {
            switch (aNo)
            {
                case 1: return Die1;
                case 2: return Die2;
                default: return 0;
            }
        }
      
      
		/// <summary>
		/// The distance must equal a slot's die exactly, so a bear-off is passed with its
		/// overshooting target. For example, with dice 5-3, AddMovement(8, 13) fills the slot for
		/// the 5. Returns false when no empty slot has that distance.
		/// </summary>
		public bool AddMovement(int  aFrom, int aTo, bool aStrike)
		{
			for (int iDi = 0; iDi < 4; iDi++)
			{
				if (FMovements[iDi].IsEmpty)
				{				 
					if (aTo - aFrom == FDice[iDi])
					{
						FMovements[iDi].MoveFrom	= aFrom;
						FMovements[iDi].MoveTo		= aTo;
						FMovements[iDi].Color		= FPlayerColor;
						FMovements[iDi].Strike		= aStrike;
						OrderMovements();
                        return true;
                    }
				}
			}
            return false;
		}

        /// <summary>
        /// Same slot test as AddMovement, without adding anything.
        /// </summary>
        public bool CanAddMovement(int aFrom, int aTo)
        {
            for (int d = 0; d<=3; d++)
            {
                if ((FDice[d]==aTo-aFrom)&&(FMovements[d].IsEmpty))
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Empties all movements and rebuilds the die slots from Die1 and Die2, undoing any
		/// reordering.
		/// </summary>
		public void Clear()
		{
		    foreach(TSolvatoMovement moveNode in FMovements)
            {
                moveNode.Clear();
            }
            InitDice();
		}

		/// <summary>
		/// MoveNo is copied, but the board positions and HasAlternativeDice are not; each slot keeps
		/// its die, as OrderMovements left it.
		/// </summary>
		public TSolvatoMove Clone()
		{
			TSolvatoMove aResult = new TSolvatoMove(Die1, Die2, FPlayerColor);
			for (int iD = 0; iD < 4; iD++)
			{
				aResult.FMovements[iD]		= new TSolvatoMovement(FMovements[iD]);
				aResult.FDice[iD]			= FDice[iD];
			}
            aResult.MoveNo = this.MoveNo;
			return aResult;
		}

		/// <summary>
		/// Order does not matter: 5-3 equals 3-5.
		/// </summary>
		public bool EqualDice(byte aDie1, byte aDie2)
		{
			return (((Die1 == aDie1)&&(Die2 == aDie2))||((Die1 == aDie2) && (Die2 == aDie1))) ;
		}
		
		/// <summary>
		/// Compares dice and movements slot by slot; Strike takes no part, because
		/// TSolvatoMovement.Equal ignores it.
		/// </summary>
		public bool Equal(TSolvatoMove aCopy)
		{
			for (int iM = 0; iM <= 3; iM++)
			{
				if ((aCopy.FDice[iM] != FDice[iM])||(!TSolvatoMovement.Equal(FMovements[iM], aCopy.FMovements[iM])))
				{
                    return false;
				}
            }
            return true;
		}

		/// <summary>
		/// Replaces the dice and color; movements already bound stay as they are.
		/// </summary>
		public void InitDice(byte aDie1, byte aDie2, TSolvatoPlayerColor aColor)
		{
			Die1  = aDie1;
			Die2  = aDie2;
            FPlayerColor = aColor;
            InitDice();
        }

		/// <summary>
		/// For example, 4-4 gives slots [4,4,4,4] and 6-2 gives [6,2,0,0].
		/// </summary>
		protected void InitDice()
		{
			FDice[0] = Die1; FDice[1] = Die2;
			if (Die1 == Die2)
			{
				FDice[2] = Die1; FDice[3] = Die2;

			}
            else { FDice[2] = 0; FDice[3] = 0; }
        }

        /// <summary>
        /// Points are printed as 25 minus the index, hits as "*", the first movement after a space
        /// and the rest after ';'. For example, 1→4 prints "24/21", a bar entry to 3 prints
        /// "bar/22", and a movement past 24 prints "n/off".
        /// </summary>
        public override string ToString()
        {
            char nextDelimiter = ' ';
            string format = "{0}({1},{2})";
            string result = string.Format(format, TSolvatoPlayerColorUtils.GetPlayerShortColorString(FPlayerColor), this.Die1, this.Die2);
            for (int m = 0; m < 4; m++)
            {
                if (FMovements[m].IsEmpty == false)
                {
                    if (FMovements[m].MoveFrom == 0)
                    {
                        result += string.Format("{0}bar/{1}{2}", nextDelimiter, 25 - FMovements[m].MoveTo, (FMovements[m].Strike == true) ? "*" : "");
                    }
                    else if (FMovements[m].MoveTo > 24)
                    {
                        result += string.Format("{0}{1}/off", nextDelimiter, 25 - FMovements[m].MoveFrom);
                    }
                    else
                    {
                        result += string.Format("{0}{1}/{2}{3}", nextDelimiter, 25 - FMovements[m].MoveFrom, 25 - FMovements[m].MoveTo, (FMovements[m].Strike == true) ? "*" : "");
                    }
                    nextDelimiter = ';';
                }
            }
            return result;
        }

        /// <summary>
        /// Applied in slot order, which after OrderMovements ascends by source, so a chained move
        /// such as 1→4 then 4→5 replays in sequence.
        /// </summary>
        public void Applay(ISolvatoBoardPosition aBoardPosition)
        {
            for (int m=0; m<4;m++)
            {
                if (!FMovements[m].IsEmpty)
                {
                    aBoardPosition.ApplayMovement(FMovements[m].MoveFrom, FMovements[m].MoveTo, FMovements[m].Color);
                }
            }
        }

        public TSolvatoPlayerColor Color
        {
            get {
                return FPlayerColor;
            }
        }

        /// <summary>
        /// No range check, unlike Movement.
        /// </summary>
        public TSolvatoMovement this[int index]
        {
            get
            {
                    return FMovements[index];
            }
        }
    } // TSolvatoMove
} // Ralvoro.Corel
