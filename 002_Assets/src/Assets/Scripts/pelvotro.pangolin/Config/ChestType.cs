/*
 * Chest modes; ApplyAll, WeightedRandom and SpecifiedIndex alias the first three values.
 */
namespace pelvotro.pangolin.config
{
	public enum ChestType
	{
		All,
		Gacha_Any,
		Gacha_Box,
		Invalid,
		ApplyAll = All,
		WeightedRandom = Gacha_Any,
		SpecifiedIndex = Gacha_Box,
	}
}
