/*
 * AI spawn lane choices; values are implicit, so declaration order sets their numbers.
 */
namespace pelvotro.pangolin.config
{
	public enum AISpawnMode
	{
		StandardLanes,
		RightSideLanes,
		BottomLanes,
		LeftSideLanes,
	}
}
