/*
 * Screen orientation settings; Unknown is zero and AutoRotation is six.
 */
namespace pelvotro.pangolin.config
{
	public enum UiConfigScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		Landscape,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation,
	}
}
