/*
 * Serializable outcome codes for starting an event; Unknown is the zero value.
 */
using System;

namespace pelvotro.pangolin.commands
{
    [Serializable]

    public enum StartEventResult
    {
        Unknown = 0,
        Ok = 1,
        EventNotStarted = 2,
        NonExistentEvent = 3
    }

}
