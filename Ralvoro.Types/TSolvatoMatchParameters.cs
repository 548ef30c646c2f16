/*
 * Holds the settings and running state of one match: how it is won, the target, both players'
 * names and results, where dice come from, rule flags, timing and tournament labels. New resets an
 * instance to a fresh default match, Copy mirrors another instance into the existing nested
 * objects, and Serialize and Deserialize write and read one fixed sequence of binary fields that
 * must stay in the same order. Several public flags are derived: their getters combine a stored
 * private flag with MatchType or DiceSet, so a value that was set may read back false. The
 * randomiser is built lazily from the random type and rebuilt whenever RandomType is assigned.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using Ralvoro.Random;

namespace Ralvoro.Types {
  public class TSolvatoMatchParameters {
    /// <summary>
    /// Picks the ToString wording and gates UseCrawfordRule; only Scores enables the Crawford rule.
    /// </summary>
    public TSolvatoMatchWinType MatchType;

    public int MatchId;
    public int BoardId;

    /// <summary>
    /// Meaning depends on MatchType: points needed for Scores, number of games for FixedGames;
    /// stored as a byte, so 255 is the largest target.
    /// </summary>
    public byte WinCondition;
    public int TeamMatchId;
    /// <summary>
    /// New assigns a fresh Guid and also reuses it as the dice-set Guid; Copy and Deserialize
    /// overwrite it.
    /// </summary>
    public Guid MatchGuid = new Guid();
    public TSolvatoPipsInfo PipsInfo = TSolvatoPipsInfo.Your;

    public bool ConfirmCube = true;
    /// <summary>
    /// Per-player name, id and running results; the match keeps one instance for White and one for
    /// Black.
    /// </summary>
    public class TSolvatoPlayerParameters {
      public string Name;
      public int Id;
      public byte GameWins;
      public byte Points;
      public TSolvatoPlayerParameters() {
        // Starting from Clear makes Name an empty string rather than null, which matters because
        // BinaryWriter.Write(string) throws on null.
        Clear();
      }
      public void Clear() {
        GameWins = 0;
        Points = 0;
        Name = "";
        Id = 0;
      }

      /// <summary>
      /// Unlike Clear, keeps Name and Id so the same players can start over with zeroed results.
      /// </summary>
      public void ClearResuts() {
        GameWins = 0;
        Points = 0;
      }

      public void Copy(TSolvatoPlayerParameters aCopy) {
        Name = aCopy.Name;
        GameWins = aCopy.GameWins;
        Points = aCopy.Points;
        Id = aCopy.Id;
      }

      /// <summary>
      /// Reads Name, GameWins, Points, Id in exactly the order Serialize writes them; any change
      /// must be made in both.
      /// </summary>
      public void Deserialize(BinaryReader reader) {
        // Version 0
        Name = reader.ReadString();
        GameWins = reader.ReadByte();
        Points = reader.ReadByte();
        Id = reader.ReadInt32();
      }

      public void Serialize(BinaryWriter writer) {
        // Version 0
        writer.Write(Name);
        writer.Write(GameWins);
        writer.Write(Points);
        writer.Write(Id);
      }

    }

    /// <summary>
    /// Created once; Copy and Deserialize fill these instances in place instead of replacing them.
    /// </summary>
    public TSolvatoPlayerParameters White = new TSolvatoPlayerParameters();
    public TSolvatoPlayerParameters Black = new TSolvatoPlayerParameters();

    /// <summary>
    /// Describes where dice come from; only the Manual type enables CalculateDice.
    /// </summary>
    public class TSolvatoDiceSetParameters {
      public TSolvatoDiceSetType DiceSetType = TSolvatoDiceSetType.Generate;

      // SharedDice parameter
      public Guid Guid = new Guid();

      public string Filename = "";

      public void Copy(TSolvatoDiceSetParameters aCopy) {
        DiceSetType = aCopy.DiceSetType;
        // Guid is a value type; the string round trip yields an equal value.
        Guid = new Guid(aCopy.Guid.ToString());
        Filename = aCopy.Filename;
      }
    }
    public TSolvatoDiceSetParameters DiceSet = new TSolvatoDiceSetParameters();

    public string StartDateTime = "";

    private bool FUseCrawfordRule = true;
    public bool UseCrawfordRule   { 
      get {
         // Example: with FUseCrawfordRule true and MatchType FixedGames this returns false, while
         // the stored flag stays true and is still serialized.
         return (MatchType == TSolvatoMatchWinType.Scores && FUseCrawfordRule);                           
      }
      set {
        FUseCrawfordRule = value;        
      } 
    }

    private bool FCalculateDice = true;
    public bool CalculateDice {
      get {
        // True only for Manual dice sets; setting true with a Generate dice set still reads false.
        return FCalculateDice && DiceSet.DiceSetType == TSolvatoDiceSetType.Manual;
      }
      set {
        FCalculateDice = value;
      }
    }
    private bool FCalculateStrongDice = true;

    public bool CalculateStrongDice {
      get {
        // Needs three conditions at once: its own flag, FCalculateDice, and a Manual dice set.
        return FCalculateStrongDice && CalculateDice; 
      }
      set {
        FCalculateStrongDice = value;
      }
    }
    /// <summary>
    /// New sets this true; Copy and Deserialize take it from the source, and ToString then prints
    /// only "New match".
    /// </summary>
    public bool IsEmpty = true;

    /// <summary>
    /// Public field; writing it directly skips the setter below, so FRandomiser is not rebuilt.
    /// </summary>
    public RandomType FRandomType = RandomType.MultiRandom;

    public RandomType RandomType {
      get {
        return FRandomType;
      }
      set {
        FRandomType = value;
        // Swaps in a new randomiser immediately, so state held by the previous one is dropped.
        FRandomiser = TSolvatoRandom.GetRandomizer(FRandomType);
      }
    }

    public ISolvatoRandom Randomiser {
      get {
        // Lazy creation covers instances whose RandomType setter was never called.
        if (FRandomiser == null) {
          FRandomiser = TSolvatoRandom.GetRandomizer(FRandomType);         
        } 
        return FRandomiser;
      }      
    }

    // The randomiser
    public ISolvatoRandom FRandomiser;

    // Tournament Stuff
    public string Event = "";
    public string MatchLevel = "";
    public string Sponsor = "";
    public string Organizer = "";

    // Whether Identical dice is available in the opening roll. Sometimes useful
    // for situation when a player is loses at first dice
    public bool IdenticalOpenRoll = true;

    // whether the match is over
    public bool MatchOver;

    // RULES..........
    public RulesType RulesType = RulesType.Backgammon;

    // Show match in internet
    public bool ShowInInternet;

    // Maximal match time
    public short MatchTime;

    // The time for making a move
    public short MoveTime;

    public override string ToString() {
      string Result = "";
      if (IsEmpty) {
        Result = "New match";
      } else {
        switch (MatchType) {
          case TSolvatoMatchWinType.Scores:
            // Example: Scores with WinCondition 7 gives "7 scores to win"; MoneyGame matches no
            // case, so the text begins directly with the player lines.
            Result = Result + string.Format("{0} scores to win", WinCondition);
            break;
          case TSolvatoMatchWinType.FixedGames:
            Result = Result + string.Format("best of {0} games", WinCondition);
            break;
        }
        Result = Result + string.Format("\nWHITE : {0}" +"\n wins {1} games, {2} scores" +
                   "\nBLACK : {3}" +
        "\n wins {4} games, {5} scores",
          White.Name, White.GameWins, White.Points,
          Black.Name, Black.GameWins, Black.Points);
      }
      return Result;
    }
    
		
  	public string DefaultSgfFileName {
      get {
        string fileName = "";
        // Expects the "dd.MM.yyyy HH:mm" layout written by New; the Substring offsets pick year,
        // month, day, hour and minute, giving "yyyy-MM-dd-HHmm-Black-White-N" with N the
        // WinCondition.
        if (StartDateTime.Length > 10) {
          fileName = StartDateTime.Substring(6, 4) +
          "-" + StartDateTime.Substring(3, 2) +
          "-" + StartDateTime.Substring(0, 2) +
          "-" + StartDateTime.Substring(11, 2) + StartDateTime.Substring(14, 2) + "-" + Black.Name + "-" + White.Name + "-" + WinCondition;
        } else {
          // Shorter values, including the empty default, fall back to just the two player names.
          fileName = Black.Name + "-" + White.Name;
        }
        return fileName;
      }
    }

    /// <summary>
    /// Resets identity, players, dice source and tournament labels; MoveTime, MatchOver, RulesType,
    /// RandomType and the rule flags keep their current values.
    /// </summary>
    public void New() {
      MatchGuid = Guid.NewGuid();
      MatchType = TSolvatoMatchWinType.Scores;
      MatchId = 0;
      BoardId = 0;
      WinCondition = 1;      
      White.Clear();
      White.Name = "White";
      Black.Clear();
      Black.Name = "Black";
      // Its character positions are what DefaultSgfFileName's Substring calls depend on.
      StartDateTime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
      ShowInInternet = false;
      IsEmpty = true;
      MatchTime = 0;
      DiceSet.DiceSetType = TSolvatoDiceSetType.Generate;
      // The dice set shares the new match Guid, so both identifiers start equal.
      DiceSet.Guid = MatchGuid;
      DiceSet.Filename = "";
      // tournament stuff
      Event = "";
      MatchLevel = "";
      Sponsor = "";
      Organizer = "";
    }

    /// <summary>
    /// FRandomType and FRandomiser are not copied, so the target keeps its own random
    /// generator. The private flags are copied raw, so the derived getters are then evaluated
    /// against the copied MatchType and DiceSet.
    /// </summary>
    public void Copy(TSolvatoMatchParameters aCopy) {
      PipsInfo = aCopy.PipsInfo;
      TeamMatchId = aCopy.TeamMatchId;
      FUseCrawfordRule = aCopy.FUseCrawfordRule;
      FCalculateDice = aCopy.FCalculateDice;
      FCalculateStrongDice = aCopy.FCalculateStrongDice;
      MatchGuid = aCopy.MatchGuid;
      MatchType = aCopy.MatchType;
      MatchId = aCopy.MatchId;
      BoardId = aCopy.BoardId;
      WinCondition = aCopy.WinCondition;
      // Players and dice set are copied into the existing objects, so references held elsewhere to
      // White, Black or DiceSet stay valid.
      White.Copy(aCopy.White);
      Black.Copy(aCopy.Black);
      DiceSet.Copy(aCopy.DiceSet);
      StartDateTime = aCopy.StartDateTime;
      ShowInInternet = aCopy.ShowInInternet;
      IsEmpty = aCopy.IsEmpty;
      MatchTime = aCopy.MatchTime;
      MoveTime = aCopy.MoveTime;
      IdenticalOpenRoll = aCopy.IdenticalOpenRoll;
      MatchOver = aCopy.MatchOver;
      RulesType = aCopy.RulesType;
      ConfirmCube = aCopy.ConfirmCube;
      Event = aCopy.Event;
      MatchLevel = aCopy.MatchLevel;
      Sponsor = aCopy.Sponsor;
      Organizer = aCopy.Organizer;
    }

    /// <summary>
    /// No version marker is written; the reader relies purely on field order. PipsInfo and
    /// ConfirmCube are not part of this stream.
    /// </summary>
    public void Serialize(BinaryWriter writer) {
      // match parameters
      writer.Write(MatchGuid.ToString());
      // Enums are stored as single bytes, so their numeric values, not names, must stay stable.
      writer.Write((byte)MatchType);
      writer.Write(MatchId);
      writer.Write(BoardId);
      writer.Write(WinCondition);
      writer.Write(TeamMatchId);
      White.Serialize(writer);
      Black.Serialize(writer);
      writer.Write(StartDateTime);
      writer.Write(ShowInInternet);
      writer.Write(IsEmpty);
      writer.Write(MatchTime);
      writer.Write(MoveTime);
      writer.Write((byte)RandomType);
      writer.Write(IdenticalOpenRoll);
      writer.Write((byte)DiceSet.DiceSetType);
      writer.Write(DiceSet.Guid.ToString());
      writer.Write(DiceSet.Filename);
      writer.Write(MatchOver);
      writer.Write((byte)RulesType);
      // The raw private flags are written, not the derived getters, so a flag survives a round
      // trip even when MatchType or DiceSet currently masks it.
      writer.Write(FUseCrawfordRule);
      writer.Write(FCalculateDice);
      writer.Write(FCalculateStrongDice);
      writer.Write(Event);
      writer.Write(MatchLevel);
      writer.Write(Sponsor);
      writer.Write(Organizer);
    }


    public void Deserialize(BinaryReader reader) {
      // match parameters
      string guid = reader.ReadString();
      // The Guid constructor throws FormatException if the stored string is not a valid Guid.
      MatchGuid = new Guid(guid);
      // The byte is cast without range checking; an unknown value is kept as is.
      MatchType = (TSolvatoMatchWinType)reader.ReadByte();
      MatchId = reader.ReadInt32();
      BoardId = reader.ReadInt32();
      WinCondition = reader.ReadByte();
      TeamMatchId = reader.ReadInt32();
      White.Deserialize(reader);
      Black.Deserialize(reader);
      StartDateTime = reader.ReadString();
      ShowInInternet = reader.ReadBoolean();
      IsEmpty = reader.ReadBoolean();
      MatchTime = reader.ReadInt16();
      MoveTime = reader.ReadInt16();
      // Assigning through the property also rebuilds the randomiser for the loaded type.
      RandomType = (RandomType)reader.ReadByte();
      IdenticalOpenRoll = reader.ReadBoolean();
      DiceSet.DiceSetType = (TSolvatoDiceSetType)reader.ReadByte();
      DiceSet.Guid = new Guid(reader.ReadString());
      DiceSet.Filename = reader.ReadString();
      MatchOver = reader.ReadBoolean();
      RulesType = (RulesType)reader.ReadByte();
      FUseCrawfordRule = reader.ReadBoolean();
      FCalculateDice = reader.ReadBoolean();
      FCalculateStrongDice = reader.ReadBoolean();
      Event = reader.ReadString();
      MatchLevel = reader.ReadString();
      Sponsor = reader.ReadString();
      Organizer = reader.ReadString();
    }
  }
}
