/*
 * Keeps an ordered list of TSolvatoStateArray entries and locks its SyncRoot around each access,
 * so each operation completes as a unit when called from several threads.
 */
namespace Ralvoro.Corel
{
    using System;
    using System.Collections;

    public class TSolvatoStateList
    {
        private ArrayList FStates = new ArrayList();

        public void AddState(TSolvatoStateArray aState)
        {
            lock (this.FStates.SyncRoot)
            {
                this.FStates.Add(aState);
            }
        }

        public void ClearList()
        {
            lock (this.FStates.SyncRoot)
            {
                this.FStates.Clear();
            }
        }

        public void DoubleList()
        {
            lock (this.FStates.SyncRoot)
            {
                // The count is read before appending, so new clones are not cloned again: 3 states
                // become 6, with entries 3 to 5 copying 0 to 2.
                int count = this.FStates.Count;
                for (int i = 0; i < count; i++)
                {
                    TSolvatoStateArray state = this.FStates[i] as TSolvatoStateArray;
                    this.FStates.Add(state.Clone());
                }
            }
        }

        public TSolvatoStateArray GetState(int anIndex)
        {
            // A negative index returns null without locking, and an index at or past the end
            // returns null too.
            if (anIndex < 0)
            {
                return null;
            }
            lock (this.FStates.SyncRoot)
            {
                if (this.FStates.Count <= anIndex)
                {
                    return null;
                }
                return (this.FStates[anIndex] as TSolvatoStateArray);
            }
        }

        public int StateCount
        {
            get
            {
                lock (this.FStates.SyncRoot)
                {
                    return this.FStates.Count;
                }
            }
        }
    }
}
