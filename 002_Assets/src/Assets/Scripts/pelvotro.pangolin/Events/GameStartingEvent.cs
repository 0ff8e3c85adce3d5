namespace pelvotro.pangolin.events
{
    /// <summary>A race is about to start (fired before the fuel is spent and the race scene loads).</summary>
    public struct GameStartingEvent
    {
    }
}
