namespace pelvotro.pangolin.model
{
    /// <summary>Where a holiday stands for the player, in the order a holiday goes through them.</summary>
    public enum HolidayState
    {
        Unknown,
        Inactive,
        Visible,
        Registration,
        RegisteredAwaitingStart,
        RegistrationClosed,
        Running,
        CompleteProcessing,
        CompleteResults,
    }
}
