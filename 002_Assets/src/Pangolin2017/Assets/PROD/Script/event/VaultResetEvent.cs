/*
 * Event value that carries the VaultTemplate of the vault that was reset.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct VaultResetEvent
	{
		public VaultTemplate template;
	}
}
