using System;
using System.Collections;
using Ralvoro.Interfaces;
using Ralvoro.Types;

namespace Ralvoro.Corel
{
	/// <summary>
	/// This is a class to define a set of buttons (Button ID preferably) to be enabled, so that each button 
	/// have a diferent value so that a button can be easly added or removed from this set.
	/// This class is used to determinate the posibility of a game movement and also control the gui interface
	/// formularium.
	/// </summary>
	public class TSolvatoButtonsSet : ISolvatoSerializableObject, IEnumerator, IEnumerable
	{
		int FCurrentPos;

		/// <summary>
		/// Each TSolvatoButtons value is used as a single bit of this mask.
		/// </summary>
		int FSet;

		#region Constructors
		/// <summary>
		/// This is the common constructor without parameters,
		/// it's just to init the Set.
		/// </summary>
		public TSolvatoButtonsSet()
		{
			FSet = 0;
		}

		#endregion
		/// <summary>
		/// This method clears the set or set of buttons acording to it's name.
		/// </summary>
		public void Clear()
		{
			FSet =0;
		}

		/// <summary>
		/// This method defines if the current set of buttons contain a (singular) ButtonID, witch is defined as a parameter.
		/// </summary>
		/// <param name="aBtn"> in parameter, the button that is witching is contained or not in the current set of buttons.</param>
		/// <returns> Returns true if the set contain a (singular) ButtonID passed as parameter aBtn.</returns>
		public bool Contains(TSolvatoButtons aBtn)
		{
			// With a combined flag value, this is true if any one of its bits is set.
			return ((FSet & (int) aBtn) != 0);
		}

		/// <summary>
		/// This method defines if the current set of buttons contain a (singular) ButtonID, witch is defined as a parameter.
		/// </summary>
		/// <param name="aBtns"> in parameter, the buttons (as much as it wants) that is witching are contained or not in the current set of buttons.</param>
		/// <returns> Returns true if the set contain a (singular) ButtonID passed as parameter aBtn.</returns>
		public bool Contains(params TSolvatoButtons[] aBtns)
		{
			// With an empty argument list the result is true.
			for (int i = 0 ; i < aBtns.Length ; i++)
			{
				if ((FSet & (int) aBtns[i]) == 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// This function defines if current set of buttons contain other set of buttons, all bits setted 
		/// on second set have to be bits setted on current object set 
		/// (return true also if the all this bit conditions are true and the current set have more bits setted).
		/// </summary>
		/// <param name="aSet"> in parameter, the set of buttons that are evaluated to define if are contained on
		/// current set or not. </param>
		/// <returns> Returns true if the current set have all the bits setted ON that returns true for other set passed as parameter aSet.</returns>
		public bool Contains(TSolvatoButtonsSet aSet)
		{
			// An empty aSet is always contained.
			return ((FSet & aSet.FSet) == aSet.FSet);
		}
		
		/// <summary>
		/// This method adds a set of buttons (id preferably) to set a bit that is a button by each button
		/// defined as parameter in the open parameter array aBtns.
		/// </summary>
		/// <param name="aBtns"> in parameter, the a (or more) bottons to be added to the set of buttons by setting its bit to ON. </param>
		public void Add(params TSolvatoButtons[] aBtns)
		{
			for (int i = 0 ; i < aBtns.Length ; i++)
			{
				FSet |= (int) aBtns[i];
			}
		}

		/// <summary>
		/// This method removes a set of buttons (id preferably) to set a bit that is a button by each button
		/// defined as parameter in the open parameter array aBtns.
		/// </summary>
		/// <param name="aBtns"> in parameter, the a (or more) bottons to be removed to the set of buttons by setting its bit to OFF. </param>
		public void Delete(params TSolvatoButtons[] aBtns)
		{
			for (int i = 0 ; i < aBtns.Length ; i++)
			{
				// The mask keeps only the low 16 bits, so removing any button also clears bits 16
				// and above.
				FSet &= 65535 ^ (int) aBtns[i];
			}
		}

		/// <summary>
		/// This function defines if the current set of buttons is equal to another set of buttons, the bit condition
		/// is the same comparing to the contains function, but with both ways tested. To say the bit sets to ON are equals
		/// in both sets independently at wich order we make the comparision (ie: A==B iff B==A).
		/// </summary>
		/// <param name="aCopy"> in parameter, the other set of buttons to be tested against the current set.</param>
		/// <returns> Returns true if the current set is equal to other passed as parameter.</returns>
		public bool Equals(TSolvatoButtonsSet aCopy)
		{
			// The two-way check is the same as comparing the masks. This overload does not
			// override object.Equals.
			return (Contains(aCopy) && aCopy.Contains(this));
		}

		/// <summary>
		/// This method invert (XOR) all the ButtonIDs defined in the open parameter list
		/// to be in the set, so if one of the id's is already in the set then the do
		/// not toggle ON to bet back OFF. This is important, we want invert as XOR.
		/// </summary>
		/// <param name="aBtns"> in parameter, the buttons that are witching state is desired to invert. </param>
		public void Invert(params TSolvatoButtons[] aBtns)
		{
			for (int i = 0 ; i < aBtns.Length ; i++)
			{
				FSet ^= (int) aBtns[i];
			}
		}

		/// <summary>
		/// Get or set the integer value of the bits that defines the set bits.
		/// </summary>
		public int Mask 
		{ 
			get {return FSet;} 
			set {FSet = value;} 
		}

		/// <summary>
		/// This method sets the current object set of buttons to contain the set of buttons (defined by the open param array aBtns)
		/// that ones are putted as parameter.
		/// </summary>
		/// <param name="aBtns"> in parameter, the buttons that defines the mask to be setted as the current state of the set. </param>
		public void Set(params TSolvatoButtons[] aBtns)
		{
			// Clearing first makes the set exactly the arguments, unlike Add.
			Clear();
			for (int i = 0 ; i < aBtns.Length ; i++)
				FSet |= (int) aBtns[i];
		}
		
		/// <summary>
		/// This method copy by value the current set into an other set passed as parameter.
		/// </summary>
		/// <param name="aCopy"> in parameter, refrence to where we wan'nt to send a copy of current object as clone. </param>
		public void Clone(TSolvatoButtonsSet aCopy)
		{
			aCopy.FSet = FSet;
		}

		#region ISolvatoSerializableObject Members
		/// <summary>
		/// Serialize this class.
		/// </summary>
		/// <param name="writer">Desination writer.</param>
		public void Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(FSet);
		}

		/// <summary>
		/// Deserialize this class.
		/// </summary>
		/// <param name="reader">Stream from which we wan't deserialize. </param>
		public void Deserialize(System.IO.BinaryReader reader)
		{
			FSet = reader.ReadInt32();
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Find the next bit seted ON, used for enumerating stuff.
		/// </summary>
		private void FindNext() 
		{
			if (FCurrentPos == 0) 
			{
				FCurrentPos = 1;
			}
			else 
			{
				// Doubling moves to the next bit. Past bit 30 the int overflows to a negative
				// value, which ends the scan.
				FCurrentPos *= 2;
			}
			while (((FSet & FCurrentPos) == 0) && (FCurrentPos > 0)) 
			{
				FCurrentPos *= 2;
			}
			// A negative value means no bits are left, and it is normalised to 0, which means no
			// current element.
			if (FCurrentPos < 0) 
			{
				FCurrentPos = 0;
			}
		}
      
		#region IEnumerator Members

		/// <summary>
		/// Gets the current element
		/// </summary>
		public object Current
		{
			get 
			{
				// Before the first MoveNext, or after the end, this returns null.
				if (FCurrentPos == 0) 
					return null;
				return (TSolvatoButtons)FCurrentPos;
			}
		}

		/// <summary>
		/// Moves the iterator to the next element
		/// and return true if the iterator is valid.
		/// </summary>
		public bool MoveNext()
		{
			FindNext();
			if (FCurrentPos == 0) 
				return false;
			return true;
		}
		/// <summary>
		/// Reset the iterator to the start.
		/// </summary>
		public void Reset()
		{
			FCurrentPos = 0;
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Gets the itrator element.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			// Each enumeration walks its own copy of the set, so enumerations do not share a cursor.
			TSolvatoButtonsSet aCopy = new TSolvatoButtonsSet();
			aCopy.FSet = FSet;
			return aCopy;
		}
		#endregion
		#endregion
	}
}
