/*
 * Event value that carries the SkinConfig of the skin that was unlocked.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct SkinUnlockedEvent {
		public SkinConfig skinConfig;
	}
}
