/*
 * Outcome codes for starting a purchase; Unknown is the zero default.
 */
namespace pelvotro.pangolin.commands
{
    public enum StartPurchaseResult
    {
        Unknown = 0,
        Ok = 1,
        ChestNotAvailable = 2,
        Blocked = 3,
    }
}
