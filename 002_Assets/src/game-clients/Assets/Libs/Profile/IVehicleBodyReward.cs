/*
 * A vehicle body reward: the body's config and its nullable id.
 */
namespace pelvotro.pangolin.config
{
	public interface IVehicleBodyReward
	{
		VehicleBodyConfig Body { get; }
		uint? BodyId { get; }
	}
}
