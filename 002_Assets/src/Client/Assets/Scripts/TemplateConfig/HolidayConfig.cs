/*
 * Builds a schedule of back-to-back holidays that share one set of timings, mechanics and flavour.
 * Each holiday shows at the current date. The next one starts at that holiday's hide time plus the
 * gap, until the date reaches end.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.Util;
using UnityEngine;
using Random = UnityEngine.Random;

namespace pelvotro.pangolin.config
{
    public class HolidayConfigGenerator
    {

    
        public static List<HolidayConfig> GenerateHolidays(DateTime start, DateTime end, TimeSpan gap, HolidayConfig clone)
        {
            return GenerateHolidays(start, end, gap, clone.timings, clone.mechanics, clone.flavour);
        }
        
        public static List<HolidayConfig> GenerateHolidays(DateTime start, DateTime end, TimeSpan gap, HolidayTimings timings, HolidayMechanics mechanics, HolidayFlavour flavour)
        {
            List<HolidayConfig> list = new List<HolidayConfig>();
            
            // Caps the output at 1000 holidays, which also ends the loop if hide time plus gap
            // does not move the date forward.
            int timeoutCounter = 1000;

            // Only each show date is checked against end, so the last holiday may hide after end.
            for (var date = start; date < end && timeoutCounter > 0; timeoutCounter--)
            {
                var holidayConfig = new HolidayConfig(timings.Root);
                // Ids take the form flavour-mechanics-yy-MM-dd-HHmm, with "test" used when the
                // flavour id is empty.
                holidayConfig.id = (string.IsNullOrEmpty(flavour.id) ? "test" : flavour.id) + "-" + mechanics.id + "-" + (date.ToString("yy-MM-dd-HHmm"));
                holidayConfig.timings = timings;
                holidayConfig.mechanics = mechanics;
                holidayConfig.flavour = flavour;
                holidayConfig.showDate = date;
                var hideTime = holidayConfig.GetHolidayHide();
                date = hideTime + gap;

                list.Add(holidayConfig);
            }

            return list;
            
        }
    }
}
