/*
 * Holds dice sets keyed by Guid and saves or loads all of them as one binary file. The file starts
 * with the set count, followed by each set's own serialized data. Serialize rewrites the whole
 * file, while Deserialize replaces the in-memory sets only when the file exists.
 */
using System;
using System.IO;
using Ralvoro;
using Ralvoro.Interfaces;
using System.Collections;

namespace Ralvoro.DiceSet.FileStore
{
  public class TSolvatoDiceSetManagerFile : TSolvatoDiceSetManager
  {
    private String SerializeFileName = "";

    public TSolvatoDiceSetManagerFile(String filename) : base()
    {
      SerializeFileName = filename;
    }

    protected override ISolvatoDiceSet AddDiceSet(Guid aDiceSetGuid)
    {
      ISolvatoDiceSet dss = new TSolvatoDiceSetFile(aDiceSetGuid);
      FDiceSets.Add(aDiceSetGuid, dss);
      return dss;
    }

    public override void ClearSerialization()
    {
      if (File.Exists(SerializeFileName))
        File.Delete(SerializeFileName);
    }

    public override void Serialize()
    {
      String dirName = Path.GetDirectoryName(SerializeFileName);
      // The folder is created first because File.Open cannot make missing directories.
      // FileMode.Create then truncates any old file.
      if (!Directory.Exists(dirName))
      {
        Directory.CreateDirectory(dirName);
      }
      BinaryWriter writer = new BinaryWriter(File.Open(SerializeFileName, FileMode.Create, FileAccess.Write));
      try
      {
        writer.Write(FDiceSets.Count);
        foreach (ISolvatoDiceSet dss in FDiceSets.Values)
        {
          dss.Serialize(writer);
        }
      }
      finally
      {
        writer.Close();
      }
    }

    public override void Deserialize()
    {
      if (File.Exists(SerializeFileName))
      {
        BinaryReader reader = new BinaryReader(File.Open(SerializeFileName, FileMode.Open, FileAccess.Read));
        try
        {
          int Count = reader.ReadInt32();
          // Clearing happens only after the file is opened and its count is read, so a missing
          // file leaves the current sets untouched.
          FDiceSets.Clear();
          for (int counter = 0; counter < Count; counter++)
          {
            TSolvatoDiceSetFile dbs = new TSolvatoDiceSetFile();
            dbs.Deserialize(reader);
            FDiceSets.Add(dbs.Info.Guid, dbs);
          }
        }
        finally
        {
          reader.Close();
        }
      }
    }

    public override TSolvatoDiceSetInfo[] GetDiceSetInfoList()
    {
      ArrayList InfoArray = new ArrayList();
      foreach (ISolvatoDiceSet aDiceSet in FDiceSets.Values) InfoArray.Add(aDiceSet.Info);
      return (TSolvatoDiceSetInfo[])InfoArray.ToArray(typeof(TSolvatoDiceSetInfo));
    }

    public override void UpdateDiceSetInfo(TSolvatoDiceSetInfo anInfo)
    {
      ISolvatoDiceSet FoundDiceSet = null;
      if (FDiceSets.ContainsKey(anInfo.Guid))
      {
        FoundDiceSet = FDiceSets[anInfo.Guid];
      }
      // An unknown Guid is ignored. A match gets its Info copied in place, and nothing is written
      // to the file here.
      if (FoundDiceSet != null)
      {
        FoundDiceSet.Info.Copy(anInfo);
      }
    }
  }
}
