/*
 * Doubles a rate level from 1 until it reaches PointsLeft, with a cap of 64.
 */
namespace Ralvoro.Utils
{
    public class TSolvatoUtils
    {
        public static byte MaxRateLevel(int PointsLeft)
        {
            byte result = 1;

            // For PointsLeft 5 the level goes 1, 2, 4, 8; for zero or less it stays 1.
            while ((result < PointsLeft) && (result < 64))
            {
                result *= 2;
            }

            return result;
        }
    }
}
