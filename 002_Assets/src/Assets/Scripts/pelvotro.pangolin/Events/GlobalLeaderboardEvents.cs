/*
 * Leaderboard payloads: an entry at a global index, and a nullable own position that listeners
 * must handle.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct GlobalLeaderboardEntryUpdated
    {
        public int globalIndex;
        public LeagueRoomEntryTO entry;
    }

    public struct GlobalLeaderboardMyPositionChanged
    {
        public int? position;
    }
}
