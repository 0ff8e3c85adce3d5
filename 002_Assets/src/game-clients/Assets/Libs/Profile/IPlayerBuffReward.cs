/*
 * A player buff reward, given both as an id and as a template.
 */
namespace pelvotro.pangolin.config
{
	public interface IPlayerBuffReward
	{
		string PlayerBuffId { get; }
		PlayerBuffTemplate PlayerBuff { get; }
	}
}
