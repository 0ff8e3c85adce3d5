namespace pelvotro.pangolin.model
{
    /// <summary>The last of a holiday's onboarding flows the player was shown.</summary>
    public enum HolidayModelTutorial
    {
        None,
        Pre,
        Registration,
        Running,
        Results,
    }
}
