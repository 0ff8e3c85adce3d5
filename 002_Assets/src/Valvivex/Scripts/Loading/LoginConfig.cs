using pelvotro.rpc.userservice;

/// <summary>Where an environment's gateway is, and how the login there identifies the player.</summary>
public class LoginConfig {
	public string environment = string.Empty;
	public string host = string.Empty;
	public int port = 443;
	public bool useSsl = true;
	public LoginBy loginBy = LoginBy.UNKNOWN;
}
