/*
 * Holds one count per board slot, 26 in all; Clone copies each element into a new array.
 */
namespace Ralvoro.Corel
{
    public class TSolvatoStateArray
    {
        public int[] State = new int[26];

        public TSolvatoStateArray Clone()
        {
            TSolvatoStateArray copy = new TSolvatoStateArray();
            for (int i = 0; i < 26; i++)
            {
                copy.State[i] = this.State[i];
            }
            return copy;
        }
    }
}
