namespace pelvotro.pangolin
{
    /// <summary>The race states App.Race.GameStatus answers with that mean something other than a race state.</summary>
    public static class GameStatus
    {
        // No race is running.
        public const GameSessionModel.GameState NON_RACE = GameSessionModel.GameState.Invalid;
    }
}
