/*
 * Struct event payload whose single public field carries the GameSessionModel of the started game.
 */
using pelvotro.pangolin;

namespace pelvotro.pangolin.events
{
    public struct GameStartedEvent
    {
        public GameSessionModel gameSessionModel;
    }
}
