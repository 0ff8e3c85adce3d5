/*
 * Video event kinds, numbered zero to four in declared order.
 */
namespace pelvotro.pangolin.config
{
	public enum VideoEventType
	{
		AfterFirstRace,
		OnMainMenu,
		OnRaceResults,
		Interstitial,
		Token,
	}
}
