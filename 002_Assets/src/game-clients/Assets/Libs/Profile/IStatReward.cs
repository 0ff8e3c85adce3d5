/*
 * A stat reward: which stat, by how much, and the award type.
 */
namespace pelvotro.pangolin.config
{
	public interface IStatReward
	{
		StatType Stat { get; }
		long Amount { get; }
		StatAwardType AwardType { get; }
	}
}
