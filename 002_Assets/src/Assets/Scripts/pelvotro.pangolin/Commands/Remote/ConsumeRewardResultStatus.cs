/*
 * Serializable outcome codes for consuming a reward; Unknown is the zero value.
 */
using System;

namespace pelvotro.pangolin.commands
{
    [Serializable]

    public enum ConsumeRewardResultStatus
    {
        Unknown = 0,
        Success = 1,
        AlreadyApplied = 2,
        Failed = 3,
        NotFound = 4,
    }

}
