/*
 * Top-level UI screens; Menu aliases MainMenu, and None is zero.
 */
namespace pelvotro.pangolin.config
{
	public enum UIStates
	{
		None,
		MainMenu,
		Garage,
		Drones,
		Pickups,
		Shop,
		Missions,
		Leagues,
		Options,
		NameChange,
		Tutorial,
		LevelUp,
		BasicDialog,
		Menu = MainMenu,
	}
}
