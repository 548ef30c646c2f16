/*
 * Tracks one player's side of the board UI: the current player state, which buttons are enabled,
 * which are highlighted (the chosen dice), a countdown and a prompt text. Assigning PlayerState or
 * Paused runs SetPlayerState, which loads the enabled buttons and the text for that state and asks
 * the shared rate die whether doubling options apply. Dice reach the highlighted set through
 * OnPressButton or SetDice and come back out through GetDice, DisplayText and HighlightedMask.
 * OnTimer counts down only in some states, and Serialize and Deserialize must keep the same field
 * order.
 */
using System;

using System.IO;
using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	public class TSolvatoBoardPlayer : ISolvatoSerializableObject
	{
		private TSolvatoPlayerColor FPlayerId;
		private TSolvatoRateDie FRateDie;
		private TSolvatoPlayerState FPlayerState;
		public bool UseRollDice;
		/// <summary>
		/// Yields Roll only when UseRollDice is true and 0 (no button) otherwise, so states that
		/// pass it to Set enable Roll only in roll-dice mode.
		/// </summary>
		private TSolvatoButtons AllDiceButtons
		{
			get
			{
				if (!UseRollDice) return 0;
				else return TSolvatoButtons.Roll;
			}
		}
		private string FPlayerName = "";

		public string PlayerName
		{
			get { return FPlayerName; }
			set { FPlayerName = value; }
		}
		/// <summary>
		/// Stores the state, then sets the enabled buttons and text for it. States not listed keep
		/// their previous buttons and text. Only MatchOver, WaitStart and ThrowDice reset FSeconds
		/// to FMaxSeconds; every other state leaves a running countdown as it is.
		/// </summary>
		private void SetPlayerState(TSolvatoPlayerState aPlayerState)
		{
			FPlayerState = aPlayerState;
			switch (FPlayerState)
			{
				case TSolvatoPlayerState.SolvatoPlStMatchOver:
					FEnabledButtons.Clear();
					FHighlightedButtons.Clear();
					FSeconds = FMaxSeconds;
					FDisplayText = "Match over";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitStart:
					FEnabledButtons.Set((TSolvatoButtons.Ok), (TSolvatoButtons.Red));
					FHighlightedButtons.Clear();
					FSeconds = FMaxSeconds;
					FDisplayText = PlayerName + ": Press Ok";
					break;
				case TSolvatoPlayerState.SolvatoPlStThrowDice:
					FEnabledButtons.Set(AllDiceButtons);
					FSeconds = FMaxSeconds;
					FDisplayText = "Roll Dice to Select Player";
					break;
				case TSolvatoPlayerState.SolvatoPlStThrowDiceWait:
					FEnabledButtons.Clear();
					FDisplayText = "Wait for Your Move Accept";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitMove:
					FEnabledButtons.Clear();
					// The format string has no placeholder, so Pips does not appear in the text.
					FDisplayText = String.Format("Wait for other player move", Pips);
					break;
				case TSolvatoPlayerState.SolvatoPlStDoRoll:
					FEnabledButtons.Set(AllDiceButtons);
					// RollDouble is added only when the rate die allows this player to double.
					if (FRateDie.CanDouble(FPlayerId))
						FEnabledButtons.Add(TSolvatoButtons.RollDouble);
					FDisplayText = "Enter Dice";
					break;
				case TSolvatoPlayerState.SolvatoPlStDoRollReDouble:
					FEnabledButtons.Set(AllDiceButtons);
					FDisplayText = "Enter Dice";
					break;
				case TSolvatoPlayerState.SolvatoPlStDoReRoll:
					FEnabledButtons.Set(AllDiceButtons, TSolvatoButtons.Cancel);
					FDisplayText = "Enter Dice";
					break;
				case TSolvatoPlayerState.SolvatoPlStDoMove:
					FEnabledButtons.Set(TSolvatoButtons.Roll, TSolvatoButtons.Ok, TSolvatoButtons.No, TSolvatoButtons.Cancel);
					FDisplayText = "Press Roll";
					break;
				case TSolvatoPlayerState.SolvatoPlStWrongPlay:
				case TSolvatoPlayerState.SolvatoPlStWrongPlayNotUse:
					// Roll is left out in both branches: with roll mode on, only Ok is set, and
					// with it off, AllDiceButtons is 0.
					if (AllDiceButtons != TSolvatoButtons.Roll )
						FEnabledButtons.Set(AllDiceButtons, TSolvatoButtons.Ok);
					else
						FEnabledButtons.Set(TSolvatoButtons.Ok);
					// This text holds unfilled placeholders; DisplayText fills them with the
					// chosen dice in both states.
					FDisplayText = "({0}:{1})-Make Move and Press Ok";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitDoubleMove:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "To Double press OK";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitTakeMove:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "To Take press OK?";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitPassMove:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "To Pass press OK?";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitDouble:
					FEnabledButtons.Set(TSolvatoButtons.Yes, TSolvatoButtons.No);
					FDisplayText = "Accept Double?";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitDoubleRep:
					FEnabledButtons.Set(TSolvatoButtons.Yes, TSolvatoButtons.No);
					// Beaver is offered unless the rate die's RateLevel equals 64.
					if (FRateDie.RateLevel != 64)
						FEnabledButtons.Add(TSolvatoButtons.Beaver);
					FDisplayText = "Accept Double?";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitBeaver:
					FEnabledButtons.Set(TSolvatoButtons.Yes, TSolvatoButtons.No, TSolvatoButtons.Cancel);
					FDisplayText = "Accept Beaver?";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitSkipMoveMove:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel, TSolvatoButtons.No);
					if (FRateDie.CanDouble(FPlayerId))
						FEnabledButtons.Add(TSolvatoButtons.RollDouble);
					FDisplayText = "Skip move";
					break;
				case TSolvatoPlayerState.SolvatoPlStFirstMove:
					FEnabledButtons.Set(AllDiceButtons, TSolvatoButtons.Cancel, TSolvatoButtons.No);
					// Ok is enabled on the first move only in roll-dice mode.
					if (UseRollDice)
						FEnabledButtons.Add(TSolvatoButtons.Ok);
					if (FRateDie.CanDouble(FPlayerId))
						FEnabledButtons.Add(TSolvatoButtons.RollDouble);
					FDisplayText = "Roll Dice";
					break;
				case TSolvatoPlayerState.SolvatoPlStFirstDoMove:
					FEnabledButtons.Set(AllDiceButtons, TSolvatoButtons.Cancel, TSolvatoButtons.No, TSolvatoButtons.Ok);
					if (FRateDie.CanDouble(FPlayerId))
						FEnabledButtons.Add(TSolvatoButtons.RollDouble);
					FDisplayText = "Roll Dice or Ok";
					break;
				case TSolvatoPlayerState.SolvatoPlStWaitFinish:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "Ok - Finish the Game";
					break;
				case TSolvatoPlayerState.SolvatoPlStAverageStart:
					FEnabledButtons.Set(TSolvatoButtons.Ok);
					FDisplayText = "POS-Other Player OK-Start";
					break;
				case TSolvatoPlayerState.SolvatoPlStResignNormal:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "Accept Resign?";
					break;
				case TSolvatoPlayerState.SolvatoPlStResignWait:
					FEnabledButtons.Clear();
					FDisplayText = "Wait for Your Resign Accept";
					break;
				case TSolvatoPlayerState.SolvatoPlStResignGammonOffered:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "Gammon Resign   2 Points Accept?";
					break;
				case TSolvatoPlayerState.SolvatoPlStResignNormalOffered:
					FEnabledButtons.Set(TSolvatoButtons.Ok, TSolvatoButtons.Cancel);
					FDisplayText = "Normal Resign   1 Point Accept?";
					break;
				case TSolvatoPlayerState.SolvatoPlStResignSelection:
					FEnabledButtons.Set(TSolvatoButtons.NormalResign, TSolvatoButtons.GammonResign, TSolvatoButtons.Cancel);
					FDisplayText = "Normal - 1 Gammon - 2";
					break;
			}
		}
		private TSolvatoButtonsSet FHighlightedButtons = new TSolvatoButtonsSet();
		private TSolvatoButtonsSet FEnabledButtons = new TSolvatoButtonsSet();

		/// <summary>
		/// Maps a die face 1 to 6 to its button, and any other value to Nan.
		/// </summary>
		private TSolvatoButtons DieCode(byte aDieCode)
		{
			switch (aDieCode)
			{
				case 1: return TSolvatoButtons.Die1;
				case 2: return TSolvatoButtons.Die2;
				case 3: return TSolvatoButtons.Die3;
				case 4: return TSolvatoButtons.Die4;
				case 5: return TSolvatoButtons.Die5;
				case 6: return TSolvatoButtons.Die6;
				default: return TSolvatoButtons.Nan;
			}
		}

		public TSolvatoBoardPlayer(TSolvatoPlayerColor aPlayerId, TSolvatoRateDie aRateDie)
		{
			// The field is set directly rather than through SetPlayerState, so the enabled buttons
			// and the text keep their defaults until PlayerState is assigned.
			FPlayerState = TSolvatoPlayerState.SolvatoPlStWaitStart;
			FHighlightedButtons.Clear();
			FPlayerId = aPlayerId;
			FRateDie = aRateDie;
		}
		public TSolvatoPlayerState PlayerState
		{
			get { return FPlayerState; }
			set { SetPlayerState(value); }
		}
		private bool FPaused = false;
		public bool Paused
		{
			get { return FPaused; }
			// SetPlayerState does not read FPaused, so the effect is to reapply the current
			// state's buttons and text, including the seconds reset in the states that do one.
			set
			{
				FPaused = value;
				SetPlayerState(this.FPlayerState);
			}
		}
		private short FMaxSeconds;
		private short FSeconds;
		private int FPips;

		public short Seconds
		{
			get { return FSeconds; }
		}
		public TSolvatoPlayerColor PlayerId { get { return FPlayerId; } }
		public int Pips
		{
			get { return FPips; }
			set { FPips = value; }
		}
		public short MaxSeconds
		{
			get { return FMaxSeconds; }
			// FSeconds is seeded only while it is 0, so the first assignment fills the countdown
			// and later changes leave a running count alone.
			set
			{
				FMaxSeconds = value;
				if (FSeconds == 0)
					FSeconds = value;
			}
		}
		/// <summary>
		/// Only the die buttons and DoubleDice toggle their highlight; other buttons are ignored
		/// here, and the enabled set is not checked.
		/// </summary>
		public void OnPressButton(TSolvatoButtons aBtnCode)
		{
			switch (aBtnCode)
			{
				case TSolvatoButtons.Die1:
				case TSolvatoButtons.Die2:
				case TSolvatoButtons.Die3:
				case TSolvatoButtons.Die4:
				case TSolvatoButtons.Die5:
				case TSolvatoButtons.Die6:
				case TSolvatoButtons.DoubleDice:
					FHighlightedButtons.Invert(aBtnCode);
					break;
			}
		}
		public void ClearDice()
		{
			FHighlightedButtons.Delete(TSolvatoButtons.Die1, TSolvatoButtons.Die2, TSolvatoButtons.Die3, TSolvatoButtons.Die4,
				TSolvatoButtons.Die5, TSolvatoButtons.Die6, TSolvatoButtons.DoubleDice);
		}
		/// <summary>
		/// Copies pips, both button sets, text, state, id and seconds into ADest; ADest's other
		/// fields stay as they were.
		/// </summary>
		public void Clone(TSolvatoBoardPlayer  ADest)
		{
			ADest.FPips = FPips;
			this.FEnabledButtons.Clone(ADest.FEnabledButtons);
			this.FHighlightedButtons.Clone(ADest.FHighlightedButtons);
			ADest.FDisplayText = FDisplayText;
			ADest.FPlayerState = FPlayerState;
			ADest.FPlayerId = FPlayerId;
			ADest.FSeconds = FSeconds;
		}
		/// <summary>
		/// Treats bit I-1 of the highlighted mask as face I. Example: faces 3 and 5 give aDie1=3,
		/// aDie2=5 and Count=2. Face 4 plus DoubleDice gives 4 and 4 with Count=2. With more than
		/// two faces set, aDie2 ends as the highest. With nothing set, it returns 0 and both dice
		/// are 0.
		/// </summary>
		public int GetDice(out byte aDie1, out byte aDie2)
		{
			int Count = 0;
			aDie1 = 0;
			aDie2 = 0;
			byte Mask, I = 1;
			Mask = 1;
			while (I <= 6)
			{
				if ((Mask & FHighlightedButtons.Mask) != 0)
				{
					Count++;
					if (aDie1 == 0)
						aDie1 = I;
					else
						aDie2 = I;
				}
				Mask = (byte)(Mask << 1);
				I++;
			}
			if (FHighlightedButtons.Contains(TSolvatoButtons.DoubleDice))
			{
				Count++;
				aDie2 = aDie1;
			}
			return Count;
		}

		public int HighlightedDice
		{
			get { return FHighlightedButtons.Mask & Convert.ToInt32( TSolvatoButtons.RollDice); }
			// & binds tighter than |, so the RollDice bits are cleared first and then value is
			// ORed in unmasked.
			set { FHighlightedButtons.Mask = FHighlightedButtons.Mask & ~Convert.ToInt32(TSolvatoButtons.RollDice) | value; }
		}

		public void SetDice(byte aDie1, byte aDie2)
		{
			// Clearing first means out-of-range input leaves no dice highlighted.
			ClearDice();
			if (aDie1 > 6 || aDie1 < 1 || aDie2 > 6 || aDie2 < 1)
				return;
			FHighlightedButtons.Add(DieCode(aDie1));
			FHighlightedButtons.Add(DieCode(aDie2));
			// Equal faces set one die bit plus DoubleDice, which GetDice turns back into the pair,
			// for example 4 and 4.
			if (aDie1 == aDie2)
				FHighlightedButtons.Add(TSolvatoButtons.DoubleDice);
		}

		public bool IsBtnActive(TSolvatoButtons aBtnCode)
		{
			return FEnabledButtons.Contains(aBtnCode);
		}

		public bool IsBtnHighlighted(TSolvatoButtons aBtnCode)
		{
			return FHighlightedButtons.Contains(aBtnCode);
		}

		private string FDisplayText = "";

		public string DisplayText
		{
			get
			{
				// In the two wrong-play states the text is rebuilt from the current dice on every
				// read, so it follows the selection. The setter's value is ignored in these states
				// and in WaitMove.
				switch (PlayerState)
				{
					case TSolvatoPlayerState.SolvatoPlStWaitMove :
						return String.Format("Wait for other player move", Pips);
					case TSolvatoPlayerState.SolvatoPlStWrongPlay:
					case TSolvatoPlayerState.SolvatoPlStWrongPlayNotUse:
						byte d1, d2;
						GetDice(out d1, out d2);
						return String.Format("({0}:{1})-Make Move and Press Ok", d1, d2);
					default:
						return FDisplayText;
				}
			}
			set
			{
				FDisplayText = value;
			}
		}
		/// <summary>
		/// Compares only the highlighted mask, state, paused flag and stored text; enabled buttons,
		/// seconds and pips are not compared.
		/// </summary>
		public bool Equal(TSolvatoBoardPlayer aCopy)
		{
			return FHighlightedButtons.Mask == aCopy.FHighlightedButtons.Mask &&
					FPlayerState == aCopy.FPlayerState && FPaused == aCopy.FPaused && FDisplayText == aCopy.FDisplayText;
		}
		public int HighlightedMask
		{
			get
			{
				// When no dice are highlighted but every RollDice button is enabled, all RollDice
				// bits are reported as highlighted. Otherwise the full highlighted mask is used,
				// and the listed enabled buttons' bits are added to it.
				int M = FHighlightedButtons.Mask & (int)(TSolvatoButtons.RollDice);
				if (M == 0 && (this.FEnabledButtons.Mask & (int)(TSolvatoButtons.RollDice)) == (int)(TSolvatoButtons.RollDice))
					M = (int)(TSolvatoButtons.RollDice); //Dispay all enabled dice as highlighted
				else
					M = FHighlightedButtons.Mask;
				return 
					M + 
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.RollDouble)) + 
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Yes)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.No)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Cancel)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Ok)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Beaver)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Roll)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Die1)) +
					(FEnabledButtons.Mask & (int)(TSolvatoButtons.Die2));

			}
		}
		public bool OnTimer()
		{
			// Counts down only in the listed states. Example: with FSeconds=2, ticks return false
			// (to 1), false (to 0), then true on every later tick. In any other state the method
			// returns false and leaves the seconds unchanged.
			switch (FPlayerState)
			{
				case TSolvatoPlayerState.SolvatoPlStDoRoll:
				case TSolvatoPlayerState.SolvatoPlStDoRollReDouble:
				case TSolvatoPlayerState.SolvatoPlStWaitDoubleRep:
				case TSolvatoPlayerState.SolvatoPlStWaitBeaver:
				case TSolvatoPlayerState.SolvatoPlStWrongPlay:
				case TSolvatoPlayerState.SolvatoPlStWrongPlayNotUse:
				case TSolvatoPlayerState.SolvatoPlStFirstMove:
					if (FSeconds != 0)
						FSeconds--;
					else
						return true;
					break;
			}
			return false;
		}
		#region ISolvatoSerializableObject Members

		public void Serialize(BinaryWriter writer)
		{
			// The player id and state are written as single bytes, and the strings are
			// length-prefixed by BinaryWriter. The rate die is not written, and Deserialize must
			// read the fields in this same order.
			writer.Write((byte)FPlayerId);
			writer.Write((byte)FPlayerState);
			writer.Write(FDisplayText);
			writer.Write(FPaused);
			writer.Write(FMaxSeconds);
			writer.Write(FSeconds);
			writer.Write(FPips);
			writer.Write(UseRollDice);
			writer.Write(FPlayerName);
			FHighlightedButtons.Serialize(writer);
			FEnabledButtons.Serialize(writer);
		}
		public void Deserialize(BinaryReader reader)
		{
			FPlayerId = (TSolvatoPlayerColor)reader.ReadByte();
			FPlayerState = (TSolvatoPlayerState)reader.ReadByte();
			FDisplayText = reader.ReadString();
			FPaused = reader.ReadBoolean();
			FMaxSeconds = reader.ReadInt16();
			FSeconds = reader.ReadInt16();
			FPips = reader.ReadInt32();
			UseRollDice = reader.ReadBoolean();
			FPlayerName = reader.ReadString();
			FHighlightedButtons.Deserialize(reader);
			FEnabledButtons.Deserialize(reader);
		}

		#endregion
	}
}
