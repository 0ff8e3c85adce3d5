/*
 * Local notification kinds; Unknown is the zero default.
 */
namespace pelvotro.pangolin.config
{
	public enum LocalNotificationType
	{
		Unknown,
		Constant,
		KeyRecharge,
		JobRecharge,
		ShopItemExpiry,
		Scheduled,
	}
}
