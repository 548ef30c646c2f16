/*
 * Keeps a dice set's games in memory and saves them through a shared file manager. Each added game
 * gets the next number, is appended to the list, and then the manager held by
 * TSolvatoDiceSetGameFile rewrites every set. Serialize and Deserialize use the same field order,
 * so the manager's file can round-trip a set and its games.
 */
using System;
using System.IO;
using Ralvoro;
using Ralvoro.Interfaces;
using Ralvoro.DiceSet;
using Ralvoro.Random;

namespace Ralvoro.DiceSet.FileStore
{
  public class TSolvatoDiceSetFile : TSolvatoDiceSet
  {

    public TSolvatoDiceSetFile(Guid aDiceSetGuid)
      : base(aDiceSetGuid)
    {
    }

    internal TSolvatoDiceSetFile()
      : base()
    {
    }

    /// <summary>
    /// This method adds a new game to the dice set, saving it in a file or memory.
    /// </summary>
    override public ISolvatoDiceSetGame AddDiceSetGame(Boolean aGamePair, TSolvatoDice aDice)
    {
      TSolvatoDiceSetGame aDiceSetGame;
      // aDice is used only for a single game. When a pair is asked for, the first game is random
      // by Info.RandomType, even if aDice is given.
      if (!aGamePair && aDice != null)
      {
        aDiceSetGame = new TSolvatoDiceSetGameFile(Info.Guid, FDiceSetGames.Count + 1, aDice.Die1, aDice.Die2);
      }
      else
      {
        aDiceSetGame = new TSolvatoDiceSetGameFile(Info.Guid, FDiceSetGames.Count + 1, Info.RandomType);
      }
      FDiceSetGames.Add(aDiceSetGame);

      // Create a second game whit the die inverse.
      if (aGamePair)
      {
        // The paired game swaps the two dies of the first game's first dice, so a 3-5 game gets a
        // 5-3 partner numbered one higher.
        TSolvatoDice die = aDiceSetGame.Dice(0);
        FDiceSetGames.Add(new TSolvatoDiceSetGameFile(Info.Guid, FDiceSetGames.Count + 1, die.Die2, die.Die1));
      }
      // Serialize the new games included in the set.
      TSolvatoDiceSetGameFile.DiceSetManager.Serialize();
      return aDiceSetGame;
    }

    override public ISolvatoDiceSetGame AddSgfString(String aSgfString)
    {
      TSolvatoDiceSetGame aDiceSetGame;
      aDiceSetGame = new TSolvatoDiceSetGameFile(Info.Guid, this.FDiceSetGames.Count + 1, aSgfString);
      FDiceSetGames.Add(aDiceSetGame);
      // Serialize the new game included in the set.
      TSolvatoDiceSetGameFile.DiceSetManager.Serialize();
      return aDiceSetGame;
    }

    /// <summary>
    /// This method returns all games of the given dice set as a string.
    /// </summary>
    public override String ToString()
    {
      // Each game's text ends with a newline, and an empty set gives an empty string.
      String Result = "";
      for (int i = 0; i < FDiceSetGames.Count; i++)
      {
        Result = Result + FDiceSetGames[i].ToString() + '\n';
      }
      return Result;
    }

    public override void Deserialize(BinaryReader reader)
    {
      String guidString = reader.ReadString();
      this.Info.Guid = new Guid(guidString);
      this.Info.No = reader.ReadInt32();
      this.Info.Description = reader.ReadString();
      // Reads must follow Serialize's write order exactly: guid text, number, description, random
      // type byte, open-roll flag, game count, then the games.
      this.Info.RandomType = (RandomType)reader.ReadByte();
      this.IdenticalOpenRoll = reader.ReadBoolean();
      int Count = reader.ReadInt32();
      this.FDiceSetGames.Clear();
      for (int counter = 0; counter < Count; counter++)
      {
        // Loaded games are renumbered 1..Count by their position, not by any stored number.
        TSolvatoDiceSetGame diceset = new TSolvatoDiceSetGameFile(Info.Guid, counter + 1, this.Info.RandomType);
        diceset.Deserialize(reader);
        this.FDiceSetGames.Add(diceset);
      }
    }

    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(this.Info.Guid.ToString());
      writer.Write(this.Info.No);
      writer.Write(this.Info.Description);
      writer.Write((byte)Info.RandomType);
      writer.Write(this.IdenticalOpenRoll);
      writer.Write(this.GameCount);
      for (int pos = 0; pos < this.GameCount; pos++)
      {
        TSolvatoDiceSetGame game = (TSolvatoDiceSetGame)this.FDiceSetGames[pos];
        game.Serialize(writer);
      }
    }
  }
}
