/*
 * Exposes a read-only LocalClide string; PlayerProfile implements it.
 */
namespace pelvotro.pangolin.common
{
	public interface ILocalClideProvider
	{
		string LocalClide { get; }
	}
}
