/*
 * Launch modes, numbered zero to four in declared order with Fixed first.
 */
namespace pelvotro.pangolin.config
{
	public enum LaunchType
	{
		Fixed,
		Enemy,
		Random,
		Input,
		Wave,
	}
}
