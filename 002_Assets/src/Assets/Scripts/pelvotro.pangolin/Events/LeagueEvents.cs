/*
 * League promotion payload that carries a league number as an int.
 */
namespace pelvotro.pangolin.events
{

	public struct LeaguePromotionEvent
	{
		public int League;
	}

}
