/*
 * Tab content hooks that are called when its tab is activated or disabled.
 */
namespace pelvotro.pangolin
{
	public interface ITabContent
	{
		void TabContentActivated();
		void TabContentDisabled();
	}
}
