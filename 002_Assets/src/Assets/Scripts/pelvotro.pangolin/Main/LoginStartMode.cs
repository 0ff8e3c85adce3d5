/// <summary>
/// Login start modes; Online is the zero default.
/// </summary>
public enum LoginStartMode
{
	Online,
	DevLogin,
	Offline,
	Mock,
}
