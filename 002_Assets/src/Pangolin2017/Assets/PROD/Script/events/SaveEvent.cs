/*
 * Event value that carries the IPlayerProfile to be saved.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct SaveEvent {
		public IPlayerProfile profile;
	}
}
