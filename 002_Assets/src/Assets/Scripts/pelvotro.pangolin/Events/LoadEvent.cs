/*
 * Payload that carries the PlayerProfile involved in a load.
 */
namespace pelvotro.pangolin.events
{
    public struct LoadEvent
    {
        public PlayerProfile profile;
    }
}
