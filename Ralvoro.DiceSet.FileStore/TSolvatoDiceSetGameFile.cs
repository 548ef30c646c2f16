using System;
using System.IO;

using Ralvoro.DiceSet;
using Ralvoro.Random;

namespace Ralvoro.DiceSet.FileStore
{
	/// <summary>
	/// A Dice set is a set of dices which are random for a particular set, 
	/// so every time we generate a dice set, the roll of dices in a particular set 
	/// will be the same when we retrieve it.
	/// The collection is stored on a file.
	/// </summary>
  public class TSolvatoDiceSetGameFile : TSolvatoDiceSetGame
  {
    /// <summary>
    /// The single store shared by every set; every game-file change rewrites this whole file
    /// through it.
    /// </summary>
    private static ISolvatoDiceSetManager FDiceSetManager =
      new TSolvatoDiceSetManagerFile(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvoro"), "diceset.sav"));
    public static ISolvatoDiceSetManager DiceSetManager
    {
      get { return FDiceSetManager; }
    }

    public TSolvatoDiceSetGameFile(Guid aDiceSetGuid, int aGameNo, RandomType RandomType)
      : base(aDiceSetGuid, aGameNo, RandomType)
    {
    }

    /// <summary>
    /// Builds a game from a given dice pair; the set saves all sets once it holds the new game.
    /// </summary>
    public TSolvatoDiceSetGameFile(Guid aDiceSetGuid, int aGameNo, byte aDie1, byte aDie2)
      : base(aDiceSetGuid, aGameNo, aDie1, aDie2)
    {
    }

    public TSolvatoDiceSetGameFile(Guid aDiceSetGuid, int aGameNo, String aStr) 
      : base(aDiceSetGuid, aGameNo, aStr)
    {
    }

    /// <summary>
    /// Each new roll is saved at once, so the file always holds every roll handed out so far.
    /// </summary>
    protected override TSolvatoDice AddNewDice()
    {
      TSolvatoDice Result = TSolvatoDice.RandomDice(RandomType);
      FDiceArray.Add(Result);
      // Serialize the new game included in the new set.
      TSolvatoDiceSetGameFile.DiceSetManager.Serialize();
      return Result;
    }

    /// <summary>
    /// Reads the dice count followed by one byte per dice, the same layout Serialize writes, and
    /// replaces any dice already held.
    /// </summary>
    public override void Deserialize(BinaryReader reader)
    {
      int Count = reader.ReadInt32();
      this.FDiceArray.Clear();
      for (int counter = 0; counter < Count; counter++)
      {
        TSolvatoDice dice = new TSolvatoDice(reader.ReadByte());
        this.FDiceArray.Add(dice);
      }
    }

    /// <summary>
    /// Writes the count and then one byte per dice; Deserialize relies on this exact order.
    /// </summary>
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(this.Count);
      for (int pos = 0; pos < FDiceArray.Count; pos++)
      {
        writer.Write(this.Dice(pos).ToByte());
      }
    }

    /// <summary>
    /// Each dice is wrapped in brackets, e.g. two dice give "(a)(b)".
    /// </summary>
    public override String ToString()
    {
      String Result = "";
      for (int i = 0; i < FDiceArray.Count; i++)
      {
        Result = Result + "(" + FDiceArray[i].ToString() + ")";
      }
      return Result;
    }
  }
}
