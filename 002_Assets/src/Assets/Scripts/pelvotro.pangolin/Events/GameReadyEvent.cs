/*
 * Payload that hands listeners the game session model.
 */
namespace pelvotro.pangolin.events
{
    public struct GameReadyEvent
    {
        public GameSessionModel gameSessionModel;
    }
}
