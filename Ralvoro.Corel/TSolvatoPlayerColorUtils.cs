/*
 * Static helpers for player colours: swapping a colour, turning it into a long or short name, and
 * counting set bits within a range of an integer mask.
 */
using Ralvoro;
using Ralvoro.Types;
namespace Ralvoro.Corel
{
	public class TSolvatoPlayerColorUtils
	{
		/// <summary>
		/// pcNone and any other value return pcNone.
		/// </summary>
		public static TSolvatoPlayerColor OtherPlayer(TSolvatoPlayerColor aPlayerId)
		{
			switch(aPlayerId) {
				case TSolvatoPlayerColor.pcWhite:
					return TSolvatoPlayerColor.pcBlack;
				case TSolvatoPlayerColor.pcBlack:
					return TSolvatoPlayerColor.pcWhite;
				default:
					return TSolvatoPlayerColor.pcNone;
			}
		}
		
		/// <summary>
		/// Counts set bits from startPos to endPos inclusive. For example, mask 11 (binary 1011)
		/// over 0..2 gives 2. If startPos is greater than endPos, the result is 0.
		/// </summary>
		public static int GetBitsCount(int aMask, int startPos, int endPos)
		{
			int aReturn = 0;

			int test = 1 << startPos;
			for (int i = startPos; i <= endPos; i++) 
			{
				if ((aMask & test) != 0)
				{
					aReturn++;
				}
				test = test << 1;
			}   
			return aReturn;
		}

        public static string GetPlayerColorString(TSolvatoPlayerColor aPlayerId)
        {
            switch (aPlayerId)
            {
                case TSolvatoPlayerColor.pcBlack:
                    return "Black";
                case TSolvatoPlayerColor.pcWhite:
                    return "White";
                case TSolvatoPlayerColor.pcNone:
                    return "None";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Unknown values give "Un", two letters, unlike the one-letter names.
        /// </summary>
        public static string GetPlayerShortColorString(TSolvatoPlayerColor aPlayerId)
        {
            switch (aPlayerId)
            {
                case TSolvatoPlayerColor.pcBlack:
                    return "B";
                case TSolvatoPlayerColor.pcWhite:
                    return "W";
                case TSolvatoPlayerColor.pcNone:
                    return "N";
                default:
                    return "Un";
            }
        }
	}
}
