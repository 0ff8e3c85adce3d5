namespace pelvotro.pangolin.events
{
	/// <summary>The player signed out of the platform's social service.</summary>
	public struct SocialLogout
	{
	}
}
