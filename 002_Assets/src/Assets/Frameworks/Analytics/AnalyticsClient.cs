/// <summary>
/// Names of the in-game economy events.
/// </summary>
public static class AnalyticsClient
{
    public const string EVENT_IG_PURCHASE = "ig.purchase";
    public const string EVENT_IG_INSUFFICIENT = "ig.insufficient";
}
