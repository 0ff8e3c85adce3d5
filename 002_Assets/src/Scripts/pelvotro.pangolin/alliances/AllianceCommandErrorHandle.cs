namespace pelvotro.alliances
{
	// What an alliance command calls when the server refuses it; true when the caller has dealt with the error.
	public delegate bool AllianceCommandErrorHandle(int errorCode, string errorMessage);
}
