/*
 * Carries the options for one race from StartNewGame into game creation, with defaults for a
 * normal race paid in fuel. It also holds the pause tokens for the holiday, main sequence and
 * tutorial runners taken around the race. Each release method releases a held token and nulls the
 * field, so a second call does nothing.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pangolin.Utility;
using UnityEngine;

namespace pelvotro.pangolin
{
	public class RaceSettings : App.RaceSettingOverrides
	{
        /// <summary>
        /// Currency that StartNewGameTask tries to spend as fuel.
        /// </summary>
        public ResourceType RaceCostCurrency = ResourceType.SoftCurrency2;
        public VehicleProfileTO PlayerVehicle = null;
        public bool BossesEnabled = true;
        public bool TransformationsEnabled = true;
        public bool EventEnabled = true;
        public ILeaderboardModel LeaderboardModel;
        public bool UseLeagueRoom = true;
        public bool UseBoosts = true;
        /// <summary>
        /// Also passed to SpendFuel when the race starts, and checked at race end to decide whether
        /// race-limited buffs are pruned.
        /// </summary>
        public bool UseBuffBoosts = true;
        public int MaxContinues = -1;
        public int NumRivalsAbove = -1;
        public int NumRivalsBelow = -1;
        public List<pelvotro.pangolin.model.UpgradeItem> UpgradeLevels;
        public HolidayConfig HolidayConfig;
        public ResourceType SoftCurrencyResource = ResourceType.SoftCurrency1;
        public StatType GamesPlayedStat = StatType.GamesPlayed;
        public StatType ScoreStat;
        public bool ProgressMissions = true;

        public SALocker.LockToken RaceHolidayLock;
        public SALocker.LockToken RaceMainSequenceLock;
        public SALocker.LockToken RaceTutorialLock;
	    
        public void ReleaseMainLocks()
        {
            if (RaceMainSequenceLock != null)
            {
                RaceMainSequenceLock.Release();
                RaceMainSequenceLock = null;
            }

            if (RaceTutorialLock != null)
            {
                RaceTutorialLock.Release();
                RaceTutorialLock = null;
            }
        }

        public void ReleaseHolidayLock()
        {
            if (RaceHolidayLock != null)
            {
                RaceHolidayLock.Release();
                RaceHolidayLock = null;
            }
        }
        
        /// <summary>
        /// AppRace calls this from the fuel purchase prompt's second callback, so that none of the
        /// three runners stays paused.
        /// </summary>
        public void ReleaseAllLocks()
        {
            ReleaseMainLocks();
            ReleaseHolidayLock();
        }

        public PlayerShop GetPlayerShop()
        {
            return GetPlayerShop(App.Instance.Profile);
        }

        /// <summary>
        /// A race with a HolidayConfig buys from the profile's holiday shop; any other race uses
        /// the main shop.
        /// </summary>
        public PlayerShop GetPlayerShop(PlayerProfile profile)
        {
            return HolidayConfig != null ? profile.HolidayShop : profile.MainShop;
        }
    }
}
