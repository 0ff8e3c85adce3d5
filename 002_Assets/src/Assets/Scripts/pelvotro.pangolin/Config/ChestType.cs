namespace pelvotro.pangolin.config
{
	public enum ChestType
	{
		All,
		Gacha_Any,
		Gacha_Box,
	}
}
