using System;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.model
{
    /// <summary>The player's holidays as the menus and the other profile parts see them.</summary>
    public interface IPlayerHolidays
    {
        HolidayConfig GetCurrentHoliday();
        HolidayConfig GetLatestHoliday();
        HolidayState GetHolidayState(HolidayConfig config, DateTime atTime);
        bool IsRegisteredFor(HolidayConfig config);
        bool HaveHolidayToClaim(DateTime now);
    }
}
