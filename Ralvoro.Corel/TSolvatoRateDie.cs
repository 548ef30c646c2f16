/*
 * Holds the doubling cube's state: its level, the owner, the player who last offered, whether the
 * cube is in play, and a per-color cap on the level. Double, Beaver, Take and Pass step through an
 * offer, and the RateLevel and PlayerOwner setters raise OnRateDieChanged. StateString packs the
 * state into four hex digits, and Serialize/Deserialize write all fields in a fixed order.
 */
using System;
using Ralvoro.Types;
using Ralvoro.Interfaces;
using Ralvoro.Utils;

namespace Ralvoro.Corel
{
	public class TSolvatoRateDie:ISolvatoSerializableObject
	{
		/// <summary>
		/// Set to the doubling player by Double and cleared by Take.
		/// </summary>
		private	TSolvatoPlayerColor	FLastOwner;
		private byte				FRateLevel;
		private TSolvatoPlayerColor	FPlayerOwner;
		private bool				FRateInTheGame;
        /// <summary>
        /// Caps for CanDouble; both start at 64.
        /// </summary>
        private byte FMaxRateForWhite = 64;
        private byte FMaxRateForBlack = 64;

		public TSolvatoRateDie()
		{
			FRateInTheGame	= true;
            InitRateDie();
		}

		/// <summary>
		/// Resets owner, last owner and level without raising the event; the in-game flag and the
		/// caps are kept.
		/// </summary>
		public void InitRateDie()
		{
			FLastOwner		= TSolvatoPlayerColor.SolvatoPlayerNone;
			FPlayerOwner	= TSolvatoPlayerColor.SolvatoPlayerNone;
			FRateLevel		= 1;
		}

		public bool RateInTheGame
		{
			get {return FRateInTheGame;}
			set {FRateInTheGame = value;}
		}

		public byte RateLevel
		{
			get {return FRateLevel;}
			set {FRateLevel = value; if (OnRateDieChanged != null) OnRateDieChanged();}
		}

		public TSolvatoPlayerColor PlayerOwner
		{
			get {return FPlayerOwner;}
			// Also overwrites LastOwner with the new owner.
			set {FPlayerOwner = value; FLastOwner = FPlayerOwner; if (OnRateDieChanged != null)OnRateDieChanged();}
		}

		public TSolvatoPlayerColor LastOwner
		{
			get {return FLastOwner;}
			set {FLastOwner = value;}
		}

		/// <summary>
		/// Bits 12-15 hold the last owner, bits 8-11 the owner and bits 0-7 the level, so last
		/// owner 1, owner 2 and level 4 pack to 0x1204. A cube out of play is written as 0.
		/// </summary>
		public string StateString
		{
			get 
            {
                if (RateInTheGame)
                    return TSolvatoStringUtils.StrPrint((short)((((int)FLastOwner) << 12) + (((int)FPlayerOwner) << 8) + ((int)FRateLevel)));
                else
                    return TSolvatoStringUtils.StrPrint((short)0);
            }
			set
            {
                // Only the first four characters are read, as hex.
                int stateValue = Int16.Parse(value.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
                FLastOwner   = (TSolvatoPlayerColor)((stateValue & 0xF000)>>12);
                FPlayerOwner = (TSolvatoPlayerColor)((stateValue & 0x0F00)>>8);
				FRateLevel   = (byte)(stateValue & 0x00FF);
				// Level 0 marks the cube out of play; the level then goes back to 1.
				if (FRateLevel == 0) 
                { 
                    FRateInTheGame = false; FRateLevel = 1;
                }
                else
                {
                    FRateInTheGame = true; 
                }
            }
		}

        public byte MaxRateForBlack
        {
            get { return FMaxRateForBlack; }
            set { FMaxRateForBlack = value; }
        }

        public byte MaxRateForWhite
        {
            get { return FMaxRateForWhite; }
            set { FMaxRateForWhite = value; }
        }

		public bool CanDouble(TSolvatoPlayerColor aPlayerId)
        {
            byte maxRate;
            // Colors other than black and white are capped at 64. With a cap of 64, level 32 can
            // double but level 64 cannot.
            switch (aPlayerId)
            {
                case TSolvatoPlayerColor.SolvatoPlayerBlack: maxRate = this.MaxRateForBlack; break;
                case TSolvatoPlayerColor.SolvatoPlayerWhite: maxRate = this.MaxRateForWhite; break;
                default: maxRate = 64; break;
            }
            // Only with the cube in the game, by a player who owns it or while nobody does, and
            // below the limit.
            return FRateInTheGame && (FPlayerOwner == TSolvatoPlayerColor.SolvatoPlayerNone || FPlayerOwner == aPlayerId) && FRateLevel < maxRate;
        }

		/// <summary>
		/// The in-game flag and the caps are not compared.
		/// </summary>
		public bool  Equal(TSolvatoRateDie aCopy)
        {
            return (FPlayerOwner == aCopy.FPlayerOwner && FRateLevel == aCopy.FRateLevel && FLastOwner == aCopy.FLastOwner);
        }

		/// <summary>
		/// Copies into aDest; the caps are not copied.
		/// </summary>
		public void Clone(TSolvatoRateDie aDest)
		{
            aDest.FRateInTheGame	= FRateInTheGame;
            aDest.FLastOwner		= FLastOwner;
            aDest.FRateLevel		= FRateLevel;
            aDest.FPlayerOwner		= FPlayerOwner;
        }

		/// <summary>
		/// The PlayerOwner setter clears LastOwner too, so the doubler has to be set after it. The
		/// level then doubles, for example from 2 to 4, and the event fires twice.
		/// </summary>
		public void Double(TSolvatoPlayerColor aPlayerId)
		{
            PlayerOwner	= TSolvatoPlayerColor.SolvatoPlayerNone;
            LastOwner = aPlayerId;
            this.RateLevel	= (byte)(this.FRateLevel<<1);
        }

		/// <summary>
		/// The cube goes to the opponent of the doubler and the level doubles again, for example
		/// from 4 to 8.
		/// </summary>
		public void Beaver()
		{
			PlayerOwner = TSolvatoPlayerColorUtils.OtherPlayer(FLastOwner);
			this.RateLevel	= (byte)(this.FRateLevel<<1);
		}

		public void Pass()
		{
            // Halves the level, for example from 4 to 2, going back to the stake before the offer.
            this.RateLevel	= (byte)(this.FRateLevel>>1);
		}

		/// <summary>
		/// The taker, the opponent of the doubler, becomes owner only if nobody owns the cube.
		/// These fields are set directly, so no event fires.
		/// </summary>
		public void Take()
		{
			if (this.FPlayerOwner == TSolvatoPlayerColor.SolvatoPlayerNone) 
                FPlayerOwner = TSolvatoPlayerColorUtils.OtherPlayer(FLastOwner);
			FLastOwner	= TSolvatoPlayerColor.SolvatoPlayerNone;
		}

		#region ISolvatoSerializableObject Members

		/// <summary>
		/// Six fields in a fixed order that Deserialize reads back.
		/// </summary>
		public void Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(this.FRateLevel);   //byte
			writer.Write((byte)this.FLastOwner);  //byte
			writer.Write((byte)this.FPlayerOwner);   //byte
			writer.Write(this.FRateInTheGame);//bool
            writer.Write(this.FMaxRateForBlack); //byte
            writer.Write(this.FMaxRateForWhite); //byte
		}

		public void Deserialize(System.IO.BinaryReader reader)
		{
			this.FRateLevel   = reader.ReadByte();   //byte
            this.FLastOwner   = (TSolvatoPlayerColor)reader.ReadByte();  //byte
            this.FPlayerOwner = (TSolvatoPlayerColor)reader.ReadByte();   //byte
			this.FRateInTheGame = reader.ReadBoolean();//bool
            this.FMaxRateForBlack = reader.ReadByte(); //byte
            this.FMaxRateForWhite = reader.ReadByte(); //byte
		}

		#endregion
		#region for evolution algorithm
		
		/// <summary>
		/// Clears the owner, switches LastOwner to the other player and halves the level, for
		/// example from 8 to 4.
		/// </summary>
		internal void ResetBeaver()
		{
			this.FPlayerOwner = TSolvatoPlayerColor.SolvatoPlayerNone;
			this.FLastOwner   = TSolvatoPlayerColorUtils.OtherPlayer(FLastOwner);
			this.RateLevel	=  (byte)(this.FRateLevel>>1);
		}
		#endregion

        #region Members
        /// <summary>
        /// Raised by the RateLevel and PlayerOwner setters.
        /// </summary>
        public event TSolvatoEvent OnRateDieChanged;
        #endregion
    } // TSolvatoRateDie
} // Ralvoro.Corel
