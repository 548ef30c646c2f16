/*
 * Converts a small-match-point total into international match points: the result is the index of
 * the first table threshold the total does not exceed, or 24 beyond 3990.
 */
namespace Ralvoro.MatchResults
{
	/// <summary>
	/// Summary description for InternationalMatchPoints.
	/// </summary>
	public class InternationalMatchPoints
	{
		private static int[] IMP = new int[24] 
									{9, 40, 80, 120, 160, 210, 260, 310, 360, 420, 490, 
									590, 740, 890, 1090, 1290, 1490, 1740, 1990, 2240, 
									2490, 2990, 3490, 3990};

		public static int GetIMP (int SmallMatchPoints)
		{
			for (int i=0; i<IMP.Length; i++)
			{
				if (SmallMatchPoints <= IMP[i])
					return i;
			}
			return 24;
		}
		public InternationalMatchPoints()
		{
		}
	}
}
