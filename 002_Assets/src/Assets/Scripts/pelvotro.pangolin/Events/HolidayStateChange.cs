/*
 * An event payload holding a holiday's config with its old state and its new state.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct HolidayStateChange
    {
        public HolidayConfig holiday;
        public HolidayState oldState;
        public HolidayState newState;
    }
}
