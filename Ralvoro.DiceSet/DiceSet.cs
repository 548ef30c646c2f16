/*
 * Holds dice rolls for a series of games and hands them out in order through a position cursor. A
 * manager keyed by set Guid finds or creates a dice set. The set gives out an iterator that walks
 * game by game and roll by roll. Reading just past the end is not an error: asking for the game or
 * roll right after the last one creates it through abstract methods that subclasses supply, so a
 * set grows as play goes on. Random rolls come from three generators that are static and shared
 * across the process, picked by RandomType.
 */
namespace Ralvoro.DiceSet
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using Ralvoro.Random;
    using Ralvoro.Types;
	
    /// <summary>
    /// Each of the three generators is created once, when the class is first used, and every caller
    /// asking for that RandomType gets the same instance.
    /// </summary>
    internal class DiceRandomizer
    {
        private static ISolvatoRandom rnd_ansi = TSolvatoRandom.GetRandomizer(RandomType.ANSI);
        private static ISolvatoRandom rnd_mt = TSolvatoRandom.GetRandomizer(RandomType.MersenneTwister);
        private static ISolvatoRandom rnd_bbs = TSolvatoRandom.GetRandomizer(RandomType.BBS);

        public static ISolvatoRandom GetRandomizer(RandomType RandomType) 
        {
            switch (RandomType)
            {
                case RandomType.ANSI              : return rnd_ansi;
                case RandomType.BBS               : return rnd_bbs;
                case RandomType.MersenneTwister   : return rnd_mt;
                // Any RandomType value without its own case falls back to the ANSI generator
                // instead of failing.
                default                           : return rnd_ansi;
            }
        }
    
    }

    //--------------------------------------------------------------
    public class TSolvatoDice 
    {
        /// <summary>
        /// Die1 and Die2 are the tens and units digits in the byte constructor and in ToInt32, so a
        /// roll of 5 and 3 packs as 53 and unpacks back to 5:3.
        /// </summary>
        public byte Die1;
        public byte Die2;

        //---------------------
        public static TSolvatoDice RandomDice(RandomType RandomType)
        {
            // The generator is shared, so each call advances the same instance that every other
            // caller with this RandomType draws from.
            ISolvatoRandom rnd = DiceRandomizer.GetRandomizer(RandomType);
            // The upper bound is passed as 6 here; whether that face can come up depends on how
            // ISolvatoRandom.Next treats its bounds.
            return new TSolvatoDice((byte)rnd.Next(1,6),
                                (byte)rnd.Next(1,6));
        }

        //---------------------
        public TSolvatoDice() { Die1 = 0;  Die2 = 0; }

        //---------------------
        public TSolvatoDice(byte aDice) 
            { Die1 = (byte)(aDice/10);  //decena
              Die2 = (byte)(aDice%10);  //unidad
            }

        //---------------------  
        public TSolvatoDice(byte aDie1, byte aDie2) { Die1 = aDie1;  Die2 = aDie2; }

        //---------------------
        public int ToInt32() { return Die1*10 + Die2; }
        /// <summary>
        /// Both narrowing casts keep the value intact while each face is a single digit, since the
        /// packed value is then at most 99.
        /// </summary>
        public short ToInt16() { return (short)ToInt32(); }
        public byte ToByte() { return (byte)ToInt32(); }

        //--------------------
        public override string ToString() { return Die1.ToString() + ":" + Die2.ToString(); }
    }

    //--------------------------------------------------------------
    public class TSolvatoDiceSetIterator: Ralvoro.Interfaces.ISolvatoSerializableObject
    {
        /// <summary>
        /// The set the cursor walks. For EmptyIterator it is null, so reads return null and adds do
        /// nothing.
        /// </summary>
        protected ISolvatoDiceSet FDiceSet = null;
        protected Guid FMatchGuid = Guid.Empty;

        /// <summary>
        /// Starts at -1, so no dice can be read until NextGame moves to game 0. FCurrentPos is the
        /// roll index within the current game.
        /// </summary>
        protected int FCurrentGame = -1;
        protected int FCurrentPos  =  0;

        /// <summary>
        /// Builds a fresh detached cursor on every get, so callers never share one instance's
        /// position.
        /// </summary>
        public static TSolvatoDiceSetIterator EmptyIterator { get { return new TSolvatoDiceSetIterator(null, Guid.Empty); } }

        internal TSolvatoDiceSetIterator(ISolvatoDiceSet aDiceSet, Guid match_guid) { FDiceSet = aDiceSet; FMatchGuid = match_guid; }

        /// <summary>
        /// Returns the roll under the cursor and then advances it. When the position equals the
        /// game's roll count, the game is asked for a new roll through AddNewDice instead of
        /// failing.
        /// </summary>
        public TSolvatoDice GetDiceAndMoveNext()
        {
            if (FDiceSet == null || FCurrentGame < 0) return null;
            return FDiceSet.DiceForGame(FCurrentGame).Dice(FCurrentPos++);
        }
            
        /// <summary>
        /// Reads the roll under the cursor without advancing it. At the end of the game this still
        /// goes through AddNewDice.
        /// </summary>
        public TSolvatoDice GetDice()
            {
            if (FDiceSet == null || FCurrentGame < 0) return null;
                return FDiceSet.DiceForGame(FCurrentGame).Dice(FCurrentPos);
            }

        /// <summary>
        /// Resets the roll index for the new game. From -1 the first call lands on game 0, and
        /// DiceForGame creates the game if it is the one just past the last.
        /// </summary>
        public int NextGame() { FCurrentGame++;  FCurrentPos = 0;  return FCurrentGame; }
       
        //--------------------------
        public void AddSgfDiceSet(string aSgfString) 
        {
            if (FDiceSet == null) return;
            FDiceSet.AddSgfString(aSgfString); 
        }

        //--------------------------
        public void AddDiceToGame(int aGameNo, TSolvatoDice aDice)
        { 
        if (FDiceSet == null) return;
        // A game number at or past GameCount appends exactly one new game that starts with this
        // roll, so with 3 games both 3 and 7 end up in game index 3. Otherwise the roll is
        // appended to the existing game.
        if (aGameNo >= FDiceSet.GameCount) FDiceSet.AddDiceSetGame(false, aDice);
        else FDiceSet.DiceForGame(aGameNo).AddDice(aDice); 
    }

        //--------------------------
        public void Set(TSolvatoDiceSetIterator prev_position) 
        {
    	// Copies only the game and roll position, not the set, so a cursor on a freshly looked-up
    	// set can resume where the earlier one stopped. A null argument keeps the current
    	// position.
    	if (prev_position != null) 
        { FCurrentGame = prev_position.FCurrentGame;
      		  FCurrentPos  = prev_position.FCurrentPos; }

        }

        public void Deserialize(BinaryReader reader)
        {
            // Reads the two Int32 values in the order Serialize writes them. Only the position
            // travels, so the cursor must already be bound to its set.
            FCurrentGame = reader.ReadInt32();
            FCurrentPos = reader.ReadInt32();
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(FCurrentGame);
            writer.Write(FCurrentPos);
        }
    }


    //-------------------------------------------------
    public interface ISolvatoDiceSet: Ralvoro.Interfaces.ISolvatoSerializableObject
    {
        TSolvatoDiceSetIterator GetIterator(Guid match_guid);
        ISolvatoDiceSetGame DiceForGame(int index);
        ISolvatoDiceSetGame AddSgfString(string aSgfString);
        ISolvatoDiceSetGame AddDiceSetGame(bool aGamePair, TSolvatoDice aDice);
        int GameCount { get; }
        TSolvatoDiceSetInfo Info { get; }
        bool IdenticalOpenRoll { get; set; }
    }

    //-------------------------------------------------
    public abstract class TSolvatoDiceSet: ISolvatoDiceSet
    {
        protected TSolvatoDiceSetInfo FInfo = new TSolvatoDiceSetInfo();
        /// <summary>
        /// Games in play order; an index here is the game number used by DiceForGame and the
        /// iterator.
        /// </summary>
        protected ArrayList FDiceSetGames = new ArrayList();
        /// <summary>
        /// Defaults to true and is passed as the first argument of AddDiceSetGame when DiceForGame
        /// creates a game.
        /// </summary>
        protected bool FIdenticalOpenRoll = true;

        public TSolvatoDiceSet(Guid aDiceSetGuid) { FInfo.Guid = aDiceSetGuid; }
        public TSolvatoDiceSet() { }

        public TSolvatoDiceSetIterator GetIterator(Guid match_guid)  { return new TSolvatoDiceSetIterator(this, match_guid); }

        public ISolvatoDiceSetGame DiceForGame(int index) 
        {
        // Valid indexes run from 0 to GameCount inclusive. With 3 games, 0 to 2 return stored
        // games, 3 creates the next one with no given roll, and 4 throws.
        if (index<0) throw new Exception("Invalid index value");
        if (index>FDiceSetGames.Count) throw new Exception("Invalid index value");
    
        if (index == FDiceSetGames.Count) return AddDiceSetGame(IdenticalOpenRoll, null);
        else			                  return FDiceSetGames[index] as ISolvatoDiceSetGame;
    }

        public int GameCount { get { return FDiceSetGames.Count; } }

        public bool IdenticalOpenRoll { get {return FIdenticalOpenRoll;} set {FIdenticalOpenRoll = value;} }
        public TSolvatoDiceSetInfo Info { get { return FInfo; } }

        public abstract ISolvatoDiceSetGame AddDiceSetGame(bool aGamePair, TSolvatoDice aDice);
        public abstract ISolvatoDiceSetGame AddSgfString(string aSgfString);
        public abstract void Deserialize(BinaryReader reader);
        public abstract void Serialize(BinaryWriter writer);
    }

    //-------------------------------------------------
    public interface ISolvatoDiceSetGame: Ralvoro.Interfaces.ISolvatoSerializableObject
    {
        TSolvatoDice Dice(int index);
        int Count{ get; }
        void AddDice(byte aDie1, byte aDie2);
        void AddDice(TSolvatoDice aDice);
    }

    //-------------------------------------------------
    public abstract class TSolvatoDiceSetGame: ISolvatoDiceSetGame
    {

        //--------------------------
        public TSolvatoDiceSetGame(Guid aDiceSetGuid, int aGameNo, RandomType aRandomType)
        { 
            DiceSetGuid = aDiceSetGuid;
            GameNo      = aGameNo;
            RandomType  = aRandomType;

            // RandomType is assigned above before this loop reads it. Draws repeat until the faces
            // differ, so a game's first roll, at index 0, is never a double.
            TSolvatoDice tDice;
            do { tDice = TSolvatoDice.RandomDice(RandomType); }
            while (tDice.Die1 == tDice.Die2);

            // AddDice is virtual, so an override runs here before the derived constructor's body
            // and cannot rely on fields that body sets.
            AddDice(tDice);
        }

        //--------------------------
        public TSolvatoDiceSetGame(Guid aDiceSetGuid, int aGameNo, byte aDie1, byte aDie2)
        { 
            DiceSetGuid = aDiceSetGuid;
            GameNo      = aGameNo;
            // RandomType keeps its default value in this overload, which takes fixed faces.
            AddDice(aDie1, aDie2);
        }

        public TSolvatoDiceSetGame(Guid aDiceSetGuid, int aGameNo, string aStr)
        { 
            DiceSetGuid = aDiceSetGuid;
            GameNo      = aGameNo;

            // Each pair of characters is one roll, with the first digit as Die1: "5331" gives 5:3
            // and then 3:1. A trailing odd character is dropped. An empty string gives a game with
            // no rolls, and a non-digit makes Byte.Parse throw.
            while (aStr.Length >= 2)
            { AddDice(Byte.Parse(aStr.Substring(0, 1)),
                      Byte.Parse(aStr.Substring(1, 1)));
                aStr = aStr.Substring(2);
            }   
        }

        public TSolvatoDice Dice(int index)
        {
        // Same rule as DiceForGame. With 10 rolls, indexes 0 to 9 return stored rolls, 10 is
        // handed to AddNewDice, and 11 throws.
        if (index<0) throw new Exception("Dice set error: Index less then zero");
        if (index>FDiceArray.Count) throw new Exception("Dice set error: Index too large");

        // Add a new dice
        if (index == FDiceArray.Count) 
            return AddNewDice();

    return FDiceArray[index] as TSolvatoDice;
    }

        /// <summary>
        /// Field initialisers run before any constructor body, so the constructors can add rolls to
        /// this list.
        /// </summary>
        protected ArrayList FDiceArray = new ArrayList();
        public int Count { get { return FDiceArray.Count; } }

        //--------------------------
        public void AddDice(byte aDie1, byte aDie2) { AddDice(new TSolvatoDice(aDie1, aDie2)); }
            public virtual void AddDice(TSolvatoDice aDice)  { FDiceArray.Add(aDice); }

        protected Guid DiceSetGuid;
        protected int GameNo;
        protected RandomType RandomType;

        /// <summary>
        /// Supplies the roll for the index one past the end. Whether that roll is also stored in
        /// FDiceArray is left to the subclass.
        /// </summary>
        protected abstract TSolvatoDice AddNewDice();

        public abstract void Deserialize(BinaryReader reader);
        public abstract void Serialize(BinaryWriter writer);
    }

    //-------------------------------------------------
    public class TSolvatoDiceSetInfo
    {
        public Int32 No = 0;
    public string Description = "";
public Guid Guid = Guid.Empty;
    public TSolvatoMatchWinType MatchType = default(TSolvatoMatchWinType);
    public byte WinCondition = 1;
        public RandomType RandomType;

        //---------------------
        public void Copy(TSolvatoDiceSetInfo aCopy) 
        {
            // Copies field by field into this instance, so the two objects can be changed
            // separately afterwards. A null argument throws.
            No            = aCopy.No;
            Description   = aCopy.Description;
            Guid          = aCopy.Guid;
            MatchType     = aCopy.MatchType;
            WinCondition  = aCopy.WinCondition;
            RandomType    = aCopy.RandomType;
        }
    }

    //-------------------------------------------------
    public enum TSolvatoDiceSetStoreType 
    { 
        File,
        Database
    }

    public interface ISolvatoDiceSetManager
    {
        TSolvatoDiceSetIterator GetDiceSetIterator(Guid aDiceSetGuid, Guid aMatchGuid, bool identicalOpenRoll);
        TSolvatoDiceSetIterator GetDiceSetIterator(Guid aDiceSetGuid, Guid aMatchGuid, bool identicalOpenRoll, TSolvatoDiceSetIterator prevIterator);
        ISolvatoDiceSet[] GetDiceSetList();
        TSolvatoDiceSetInfo[] GetDiceSetInfoList();
        TSolvatoDiceSetInfo GetDiceSetInfo(Guid aDiceSetGuid);
        ISolvatoDiceSet CreateDiceSet(TSolvatoDiceSetInfo anInfo);
        void UpdateDiceSetInfo(TSolvatoDiceSetInfo anInfo);
        void Serialize();
        void ClearSerialization();
        void Deserialize();
    }

    public abstract class TSolvatoDiceSetManager: ISolvatoDiceSetManager
    {
        /// <summary>
        /// Known dice sets keyed by set Guid. The shown lookups only read it and never add to it
        /// themselves.
        /// </summary>
        protected Dictionary<Guid, ISolvatoDiceSet> FDiceSets = new Dictionary<Guid, ISolvatoDiceSet>();

        public TSolvatoDiceSetManager() { }

        //----------------------------
        public ISolvatoDiceSet[] GetDiceSetList() 
        {
            // Copies the values into a new array, so callers get a snapshot of which sets exist.
            // The order follows the dictionary's enumeration and is not sorted.
            ISolvatoDiceSet[] result = new ISolvatoDiceSet[FDiceSets.Count];

            int i = 0;
            if (FDiceSets.Count > 0) 
            { IEnumerator ie = FDiceSets.Values.GetEnumerator();
                while(ie.MoveNext()) 
                    result[i++] = ie.Current as ISolvatoDiceSet;
            }

            return result;
        }

        //----------------------------
        public ISolvatoDiceSet CreateDiceSet(TSolvatoDiceSetInfo anInfo) 
        {
            ISolvatoDiceSet result = null;
            // An existing set is reused rather than replaced, and in both branches the info is
            // then written through UpdateDiceSetInfo, so two calls with the same Guid update one
            // set.
            if (FDiceSets.ContainsKey(anInfo.Guid)) result = FDiceSets[anInfo.Guid];
            else 
                result = AddDiceSet(anInfo.Guid);
    
            UpdateDiceSetInfo(anInfo);
            return result;
        }
    
        //------------------------------------
        public virtual TSolvatoDiceSetInfo GetDiceSetInfo(Guid aDiceSetGuid) 
        {
            ISolvatoDiceSet dice = null;

            if (FDiceSets.ContainsKey(aDiceSetGuid)) dice = FDiceSets[aDiceSetGuid];
            if (dice != null) 
            {
                // Returns a copy, so a caller's edits do not reach the stored Info unless passed
                // to UpdateDiceSetInfo. An unknown Guid gives null.
                TSolvatoDiceSetInfo result = new TSolvatoDiceSetInfo();
                result.Copy(dice.Info);

                return result;
            }
        else return null;
        }

        //----------------
        public TSolvatoDiceSetIterator GetDiceSetIterator(Guid aDiceSetGuid, Guid match_guid, bool identicalOpenRoll) 
        {
            // identicalOpenRoll only applies to a set created here. An existing set keeps its own
            // setting.
            if (FDiceSets.ContainsKey(aDiceSetGuid)) 
            { return FDiceSets[aDiceSetGuid].GetIterator(match_guid); }
            else
            { ISolvatoDiceSet set = AddDiceSet(aDiceSetGuid);
                set.IdenticalOpenRoll = identicalOpenRoll;
            return set.GetIterator(match_guid); }
        }

        public TSolvatoDiceSetIterator GetDiceSetIterator(Guid aDiceSetGuid, Guid match_guid, bool identicalOpenRoll, TSolvatoDiceSetIterator prevIterator)
        {
            TSolvatoDiceSetIterator it = GetDiceSetIterator(aDiceSetGuid, match_guid, identicalOpenRoll);
            // A null prevIterator leaves the new cursor before game 0, just as the three-argument
            // overload returns it.
            it.Set(prevIterator);
            return it;
        }

        //----------------
        protected abstract ISolvatoDiceSet AddDiceSet(Guid aDiceSetGuid);

        public abstract void Serialize();
        public abstract void ClearSerialization();
        public abstract void Deserialize();
        public abstract TSolvatoDiceSetInfo[] GetDiceSetInfoList();
        public abstract void UpdateDiceSetInfo(TSolvatoDiceSetInfo anInfo);
    }
}
