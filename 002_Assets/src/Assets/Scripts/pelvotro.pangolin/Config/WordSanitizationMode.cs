/*
 * Where within a word a sanitization match is allowed to occur.
 */
namespace pelvotro.pangolin.config
{
	public enum WordSanitizationMode
	{
		Anywhere,
		StartOfWordOnly,
		EndOfWordOnly,
		WholeWordOnly,
	}
}
