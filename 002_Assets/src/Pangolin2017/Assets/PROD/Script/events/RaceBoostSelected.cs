/*
 * Event value for a race boost template, with a flag that says whether it is now selected.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct RaceBoostSelected {
		public RaceBoostTemplate template;
		public bool isSelected;
	}
}
