using System;

/// <summary>A login this device used before (kept in l.info), to log in with again from the developer's list.</summary>
public class QuickLogin {
	public string environment = string.Empty;
	public string username = string.Empty;
	public string cinta;
	public DateTime lastUsed;
	public bool isCustom;
	public LoginConfig customLogin;

	public bool Equals(QuickLogin other) {
		return other != null && environment == other.environment && username == other.username && cinta == other.cinta &&
			isCustom == other.isCustom && (!isCustom || (customLogin.host == other.customLogin.host && customLogin.port == other.customLogin.port));
	}
}
