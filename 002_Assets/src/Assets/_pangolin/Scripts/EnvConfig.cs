using UnityEngine;

/// <summary>
/// Fields an environment entry leaves unset keep these defaults, such as group "live".
/// </summary>
public class EnvConfig
{
	/// <summary>
	/// Name of the group
	/// </summary>
	public string group = "live";
	
	/// <summary>
	/// This is the 3 letter log environment
	/// </summary>
	public string logEnv = "int";
	
	/// <summary>
	/// Login settings for the environment
	/// </summary>
	public LoginConfig Login = new LoginConfig();
}
