/*
 * Struct event payload whose single public field carries the GameSessionModel of the game that
 * ended.
 */
namespace pelvotro.pangolin.events
{
    public struct GameEndedEvent
    {
        public GameSessionModel gameSessionModel;
    }
}
