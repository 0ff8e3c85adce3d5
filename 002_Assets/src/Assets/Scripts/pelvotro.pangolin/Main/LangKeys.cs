/// <summary>
/// Constant language-code strings grouped by region, with both a short code and a region-qualified
/// code for Simplified Chinese.
/// </summary>
public static class LangKeys
{
	public const string Japan = "jp";
	public const string Korea = "ko";
	public const string ChinaHongKong = "zh_HK";
	public const string ChinaTaiwan = "zh_tw";
	public const string ChinaSimplified = "zh";
	public const string ChinaSimplifiedFull = "zh_CN";
	public const string Russia = "ru";
	public const string Turkey = "tr";
}
