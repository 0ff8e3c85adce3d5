/*
 * An event payload with one flag saying whether holiday mode is on.
 */
namespace pelvotro.pangolin.events
{
    public struct SetHolidayMode
    {
        public bool inHolidayMode;
    }
}
