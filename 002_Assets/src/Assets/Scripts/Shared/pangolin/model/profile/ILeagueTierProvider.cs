/*
 * Exposes a read-only integer league tier; PlayerProfile implements it.
 */
namespace pelvotro.pangolin.common
{
	public interface ILeagueTierProvider
	{
		int LeagueTier { get; }
	}
}
