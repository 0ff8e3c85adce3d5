/*
 * An event with no fields: the fact that it fires is the whole message.
 */
namespace pelvotro.pangolin.events
{
    public struct HolidayRewardsClaimDone
    {
    }
}
