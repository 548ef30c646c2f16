namespace Ralvoro.Corel
{
    /// <summary>
    /// A count-only snapshot of the 26 slots, with no colours.
    /// </summary>
    public class TSolvatoStateArray
    {
        public int[] State = new int[0x1a];

        /// <summary>
        /// A deep copy of the counts.
        /// </summary>
        public TSolvatoStateArray Clone()
        {
            TSolvatoStateArray array = new TSolvatoStateArray();
            for (int i = 0; i < 0x1a; i++)
            {
                array.State[i] = this.State[i];
            }
            return array;
        }
    }
}
