/*
 * Card UI contract for marking a clone and receiving animation completion.
 */
namespace pelvotro.pangolin.ui
{
	public interface IStackAnimatedCard
	{
		void SetAsClone();
		void AnimationComplete();
	}
}
