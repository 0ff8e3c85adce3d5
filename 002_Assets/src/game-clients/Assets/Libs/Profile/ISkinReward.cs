/*
 * A skin reward: a nullable skin id and the skin's config.
 */
namespace pelvotro.pangolin.config
{
	public interface ISkinReward
	{
		uint? SkinId { get; }
		SkinConfig Skin { get; }
	}
}
