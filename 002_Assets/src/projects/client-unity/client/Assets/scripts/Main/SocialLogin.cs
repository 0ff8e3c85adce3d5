namespace pelvotro.pangolin.events
{
	/// <summary>The player signed in to the platform's social service.</summary>
	public struct SocialLogin
	{
	}
}
