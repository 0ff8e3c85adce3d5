namespace pelvotro.pangolin.UI
{
	public interface IStackAnimatedCard
	{
		void SetAsClone();
		void AnimationComplete();
	}
}
