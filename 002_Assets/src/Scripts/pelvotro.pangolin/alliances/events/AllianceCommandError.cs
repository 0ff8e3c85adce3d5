namespace pelvotro.pangolin.alliances.events
{
	public delegate void AllianceCommandError(int errorCode, string errorMessage);
}
