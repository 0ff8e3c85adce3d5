/*
 * Purchase outcome codes; values are explicit and no member has the value 2.
 */
using UnityEngine;

namespace pelvotro.pangolin.commands
{
    public enum PurchaseResult
    {
        Rejected = 0,
        Accepted = 1,
        AlreadyConsumed = 3,
    }

}
