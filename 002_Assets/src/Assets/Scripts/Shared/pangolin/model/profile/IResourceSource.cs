/*
 * Reads an integer amount for a given ResourceType from a source.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.common
{
	public interface IResourceSource
	{
		int Get(ResourceType type);
	}
}
