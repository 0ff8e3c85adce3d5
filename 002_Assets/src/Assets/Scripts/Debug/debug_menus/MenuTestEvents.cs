/*
 * Lets testers force one event to run now. The test build lists every event, newest start date
 * first, in pages of 10. Choosing one edits the event database so that only that event is enabled,
 * rebuilds its show, start, end and hide times around the current server time, and has the profile
 * re-check events.
 */
using pelvotro.pangolin.model;
using pelvotro.pangolin.config;
using pangolin.Utility;
using System;
using System.Linq;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestEvents : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            var buttonsPerPage = 10;
            var i = 0;
            // Integer division, so 25 events give 2 and 9 events give 0.
            var totalPages = GameConfigHandler.Instance.Data.EventDatabase.Count() / buttonsPerPage; // truncated
            foreach (var evt in GameConfigHandler.Instance.Data.EventDatabase.OrderByDescending(d => d.StartDate))
            {
                var liveEvent = evt;
                // Page numbers count down from totalPages. With 25 events, indices 0–9 get page 2
                // (shown as "Latest"), 10–19 get page 1, and 20–24 get page 0.
                var pageNumber = totalPages - i / buttonsPerPage;
                var pageName = "test/event/" + (pageNumber == totalPages ? "Latest/" : "Page "+pageNumber+"/");
                ++i;
                // The period is read from the config when the item is clicked. SetupTestEvent
                // keeps end minus start equal to that period, so repeating a setup keeps the same
                // length.
                menu.Register(pageName + liveEvent.id, () => SetupTestEvent(liveEvent, DateUtils.DateTimeToUnixMs(ServerTime.Instance.GetCurrentTime()), liveEvent.EndDateMsecs - liveEvent.StartDateMsecs, true, true));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }

        /// <summary>
        /// When the game is not active, it closes all dialogs first and returns to the main menu
        /// after the events are re-checked.
        /// </summary>
        private static void SetupTestEvent(EventTemplate liveEvent, long startTime, long periodLength, bool clearExisting, bool applyOffset)
        {
            var appIsFullyPrepared = App.Instance.IsGameActive;
            if (!appIsFullyPrepared)
                App.Instance.RootUI.Dialogs.CloseAllDialogs();
            var events = App.Instance.Profile.Events;
            if (clearExisting)
            {
                // remove the stored data of this event
                var data = new UserProfileTO();
                events.PopulateToTO(data);
                // Removes this event's saved progress by round-tripping the profile through a
                // UserProfileTO without its entries, so the event starts fresh.
                data.Events = Array.FindAll(data.Events, e => e.ActiveEvent != liveEvent.id);
                events.PopulateFromTO(data);
            }

            foreach (var e in GameConfigHandler.Instance.Data.EventDatabase)
            {
                // Disables every other event by editing the loaded config objects in place.
                e.Enabled = (e.id == liveEvent.id);
                if (e.Enabled)
                {
                    e.MustGoOnlineToStart = false;
                    // With now T and period P and no offset, the times are show T−P, start T, end
                    // T+P and hide T+2P. Applying the offset moves start, end and hide back by
                    // GetEventStartOffset(), while show stays at T−P.
                    e.StartDateMsecs = startTime - (applyOffset ? e.GetEventStartOffset() : 0);
                    e.ShowDateMsecs  = startTime - periodLength;
                    e.EndDateMsecs   = e.StartDateMsecs + periodLength;
                    e.HideDateMsecs  = e.EndDateMsecs + periodLength;
                    Logger.InfoCh(DebugConsoleMenu.LogCh, "Setup test event ", e.id,
                        "show@", DateUtils.UnixMsToDateTime(e.ShowDateMsecs),
                        "start@", DateUtils.UnixMsToDateTime(e.StartDateMsecs),
                        "end@", DateUtils.UnixMsToDateTime(e.EndDateMsecs),
                        "hide@", DateUtils.UnixMsToDateTime(e.HideDateMsecs));
                }
            }

            // Runs after the config edits, so the check sees the new schedule.
            events.CheckEvents();
            if (!appIsFullyPrepared)
            {
                App.Instance.GotoMainMenu();
            }
        }
    }
}
