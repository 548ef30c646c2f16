/*
 * Chooses the match scoring method; mrtCustom is an alias of value 0.
 */
namespace Ralvoro.MatchResults
{
	public enum TSolvatoMatchResultMethodType
	{
		Method1Points30 = 0,
		Method2Points30 = 1,
		Method3Points30 = 2,
		Method1Points20 = 3,
		Method2Points20 = 4,
		Method3Points20 = 5,
		mrtCustom = Method1Points30
	}
}
