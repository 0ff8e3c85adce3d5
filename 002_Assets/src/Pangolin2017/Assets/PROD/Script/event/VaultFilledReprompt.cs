/*
 * Event value that carries the VaultTemplate for a filled-vault reprompt.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct VaultFilledReprompt
	{
		public VaultTemplate template;
	}
}
