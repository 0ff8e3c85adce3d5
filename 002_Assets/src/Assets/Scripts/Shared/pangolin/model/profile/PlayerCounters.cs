using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using pelvotro.eventbus;
using pelvotro.pangolin.common;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace pelvotro.pangolin.model.profile
{
	/// <summary>
	/// Holds and manages the anti-cheat counters.
	/// </summary>
	public class PlayerCounters : IProfileComponent
	{
		/// <summary>
		/// The cheat counter values.
		/// </summary>
		private UserCounters counters = new UserCounters();

		private readonly IResourceSource resources;
		private readonly IPlayerStats stats;
		private readonly IEventBus bus;
		private readonly ILeagueTierProvider leagueTierProvider;
		private readonly ILocalClideProvider localClideProvider;
		private bool lastFailed;

		public PlayerCounters(IEventBus eventBus, ILocalClideProvider localClideProvider, ILeagueTierProvider leagueTierProvider, IResourceSource resources,
			IPlayerStats stats)
		{
			this.localClideProvider = localClideProvider;
			this.leagueTierProvider = leagueTierProvider;
			this.resources = resources;
			this.stats = stats;
			this.bus = eventBus;

			bus.AddListener<ResourceChangedEvent>(this.CounterResourceChange);
			bus.AddListener<StatUpdate>(this.CounterStatChange);
			bus.AddListener<TierChange>(this.HandleTierChange);
		}

        public void Dispose()
		{
			bus.RemoveListener<ResourceChangedEvent>(this.CounterResourceChange);
			bus.RemoveListener<StatUpdate>(this.CounterStatChange);
			bus.RemoveListener<TierChange>(this.HandleTierChange);
		}

        public void PopulateFromTO(UserProfileTO userProfile)
		{
			if (userProfile.Counters != null)
			{
				this.counters = (UserCounters)userProfile.Counters.DeepCopy();
				InitAccum8(this.counters);
			}
			else
			{
				SetupCounters();
			}
		}

		public void PopulateToTO(UserProfileTO userProfile)
		{
			userProfile.Counters = (UserCounters)this.counters.DeepCopy();
		}

		/// <summary>
		/// Setups the initial counter values.
		/// </summary>
		private void SetupCounters()
		{
			if (this.counters == null)
			{
				this.counters = new UserCounters();
			}

			SetCounters(this.counters);
		}

		private void SetCounters(UserCounters counters)
		{
			long coins = resources.Get(ResourceType.Coins);
			long tickets = resources.Get(ResourceType.ArenaTickets);
			long completedQuests = resources.Get(ResourceType.CompletedQuests);
			long pvpWins = resources.Get(ResourceType.PvpWins);
			long holidayScore = resources.Get(ResourceType.HolidayScore);
			long power = resources.Get(ResourceType.Power);
			long treasureKeys = resources.Get(ResourceType.TreasureKeys);
			long holidayPoints = resources.Get(ResourceType.HolidayPoints);
			long arenaScore = stats.Get(StatType.ProgressionLevel);

			long honor = leagueTierProvider.LeagueTier;

			long shortTermRankCounter = resources.Get(ResourceType.ShortTermLeaderboardMetadata) + resources.Get(ResourceType.LongTermLeaderboardMetadata);
			long powerStoneWins = resources.Get(ResourceType.PowerStoneWins);

			long honorDuals = stats.Get(StatType.HolidayScore);
			counters.accum1 = (coins * (arenaScore - honorDuals)) - (tickets * pvpWins);
			counters.accum2 = (holidayScore * completedQuests + honor) ^ power + honorDuals;
			counters.accum3 = (arenaScore * (pvpWins + tickets)) - (coins * (completedQuests + powerStoneWins));
			counters.accum4 = (holidayScore * (honor - shortTermRankCounter)) - (arenaScore * pvpWins);
			counters.accum5 = ((power * arenaScore) - honor) ^ coins;
			counters.accum6 = (treasureKeys * honor) - ((holidayPoints + powerStoneWins) * pvpWins);
			counters.accum7 = (holidayPoints * (holidayScore + power)) - coins * (1 + shortTermRankCounter);

			InitAccum8(counters);
		}

		private void InitAccum8(UserCounters counters)
		{
			long arenaScore = stats.Get(StatType.ProgressionLevel);
			long honorDuals = stats.Get(StatType.HolidayScore);

			counters.accum8 = arenaScore * 7 + honorDuals * 11;

			try
			{
				using (MD5 hashTool = MD5.Create())
				{
#if UNITY_ANDROID

					if (Application.platform == RuntimePlatform.Android)
					{
						var manifestFiles = GameConfigHandler.Instance.Data.GlobalConfig.Table;
						foreach (var file in manifestFiles)
						{
							var loadPath = "jar:file://" + Application.dataPath + "!/" + file;
							try
							{
								WWW www = new WWW(loadPath);
								var end = DateTime.Now.AddSeconds(3);
								while (!www.isDone && DateTime.Now < end)
								{
								}

								if (www.isDone && www.bytes != null && www.bytes.Length > 0)
								{
									hashTool.TransformBlock(www.bytes, 0, www.bytes.Length, www.bytes, 0);
								}
							}
							catch (Exception)
							{
							}
						}
					}

#endif
					byte[] bytes = Encoding.UTF8.GetBytes(localClideProvider.LocalClide);
					hashTool.TransformFinalBlock(bytes, 0, bytes.Length);
					byte[] hash = hashTool.Hash;


					var counterBytes = new byte[8];
					Array.Copy(hash, 4, counterBytes, 0, 8);

					if (!BitConverter.IsLittleEndian)
						Array.Reverse(counterBytes);

					long result = BitConverter.ToInt64(counterBytes, 0);

					counters.accum8 = counters.accum8 ^ result;
				}
			}
			catch (Exception)
			{
			}
		}

		[Conditional("DEVELOPMENT_BUILD")]
		private static void CounterLog(params object[] parameters)
		{
		}
		
		[Conditional("DEVELOPMENT_BUILD")]
		private static void CounterLogCh(string ch, params object[] parameters)
		{
			var log = Logger.Start();
			for (int i = 0; i < parameters.Length; i++) {
				var p = parameters[i];
				if (i > 0) {
					log.Write(' ');
				}

				log.Write(p);
			}

			Logger.Log(log, ch);
		}

		private void CounterStatChange(StatUpdate update)
		{
			// Only count global stat changes
			if (update.TrackingScope == StatScopeType.Global) {
				switch (update.StatType)
				{
					case StatType.ProgressionLevel:
					{
						long diff = update.NewAmount - update.OldAmount;
						long pvpWins = resources.Get(ResourceType.PvpWins);
						long coins = resources.Get(ResourceType.Coins);
						long honorDuals = stats.Get(StatType.HolidayScore) * 11;
						counters.accum1 += coins * diff;
						counters.accum3 += diff * (pvpWins + resources.Get(ResourceType.ArenaTickets));
						counters.accum4 -= (diff * pvpWins);
						counters.accum5 = coins ^ (counters.accum5 ^ coins) + resources.Get(ResourceType.Power) * diff;
						counters.accum8 = counters.accum8 ^ honorDuals + (update.OldAmount * 7) ^ honorDuals + (update.NewAmount * 7);
						break;
					}
					case StatType.HolidayScore:
					{
						long diff = update.NewAmount - update.OldAmount;
						long coins = resources.Get(ResourceType.Coins);
						long progLevel = 7 * stats.Get(StatType.ProgressionLevel);
						counters.accum1 -= diff * coins;
						
						long p = resources.Get(ResourceType.Power) + update.NewAmount;
						long h = p - diff;
						counters.accum2 = counters.accum2 ^ h ^ p;
						counters.accum8 = counters.accum8 ^ progLevel + (update.OldAmount * 11) ^ progLevel + (update.NewAmount * 11);
						break;
					}
				}
			}
		}
		
		private void CounterResourceChange(ResourceChangedEvent change)
		{
			long type = change.newValue;
			long delta = change.delta;
			
			switch (change.type)
			{
				case ResourceType.Coins:
					long rankCounter = resources.Get(ResourceType.ShortTermLeaderboardMetadata) + resources.Get(ResourceType.LongTermLeaderboardMetadata);
					long honorDual = stats.Get(StatType.ProgressionLevel);
					long hd = stats.Get(StatType.HolidayScore);
					long stoneWins = resources.Get(ResourceType.PowerStoneWins);
					counters.accum1 += delta * (honorDual - hd);
					counters.accum3 -= (resources.Get(ResourceType.CompletedQuests) + stoneWins) * delta;
					counters.accum5 = counters.accum5 ^ type - delta ^ type;
					counters.accum7 -= (delta * (1 + rankCounter));
					break;
				case ResourceType.ArenaTickets:
					counters.accum1 -= delta * resources.Get(ResourceType.PvpWins);
					counters.accum3 += delta * stats.Get(StatType.ProgressionLevel);
					break;
				case ResourceType.CompletedQuests:
					long powerQ = resources.Get(ResourceType.Power);
					long honorDuals = stats.Get(StatType.HolidayScore);
					long xhonor = powerQ + honorDuals;
					counters.accum2 = (counters.accum2 ^ xhonor) + resources.Get(ResourceType.HolidayScore) * delta ^ xhonor;
					counters.accum3 -= resources.Get(ResourceType.Coins) * delta;
					break;
				case ResourceType.PvpWins:
					long progLevel = stats.Get(StatType.ProgressionLevel);
					long winsStone = resources.Get(ResourceType.PowerStoneWins);
					long points = resources.Get(ResourceType.HolidayPoints);
					counters.accum1 -= resources.Get(ResourceType.ArenaTickets) * delta;
					counters.accum3 += progLevel * delta;
					counters.accum4 -= progLevel * delta;
					counters.accum6 -= (points + winsStone) * delta;
					break;
				case ResourceType.HolidayScore:
					long rankCount = resources.Get(ResourceType.ShortTermLeaderboardMetadata) + resources.Get(ResourceType.LongTermLeaderboardMetadata);
					long hDual = stats.Get(StatType.HolidayScore);
					long honors = resources.Get(ResourceType.Power) + hDual;
					counters.accum2 = honors ^ (counters.accum2 ^ honors) + resources.Get(ResourceType.CompletedQuests) * delta;
					counters.accum4 += delta * (leagueTierProvider.LeagueTier - rankCount);
					counters.accum7 += delta * resources.Get(ResourceType.HolidayPoints);
					break;
				case ResourceType.Power:
					long honorDualsC = stats.Get(StatType.HolidayScore);
					long honorC = honorDualsC + type;
					long oldP = honorC - delta;
					long cc = resources.Get(ResourceType.Coins);
					counters.accum2 = counters.accum2 ^ oldP ^ honorC;
					counters.accum5 = (counters.accum5 ^ cc) + stats.Get(StatType.ProgressionLevel) * delta ^ cc;
					counters.accum7 += delta * resources.Get(ResourceType.HolidayPoints);
					break;
				case ResourceType.HolidayPoints:
					counters.accum6 -= delta * resources.Get(ResourceType.PvpWins);
					counters.accum7 += delta * (resources.Get(ResourceType.HolidayScore) + resources.Get(ResourceType.Power));
					break;
				case ResourceType.TreasureKeys:
					counters.accum6 += delta * leagueTierProvider.LeagueTier;
					break;
				
				case ResourceType.ShortTermLeaderboardMetadata:
				case ResourceType.LongTermLeaderboardMetadata:
					counters.accum4 -= resources.Get(ResourceType.HolidayScore) * delta;
					counters.accum7 -= resources.Get(ResourceType.Coins) * delta;
					break;
				
				case ResourceType.PowerStoneWins:
					counters.accum3 -= resources.Get(ResourceType.Coins) * delta;
					counters.accum6 -= delta * resources.Get(ResourceType.PvpWins);
					break;
			}
		}

		private void HandleTierChange(TierChange change)
		{
			long a1 = resources.Get(ResourceType.Power);
			long a2 = stats.Get(StatType.HolidayScore);

			long h = a1 + a2; 
			long t = resources.Get(ResourceType.Coins);
			long delta = change.TierDelta;
					
			counters.accum2 = h ^ (h ^ counters.accum2) + delta;
			counters.accum4 += resources.Get(ResourceType.HolidayScore) * delta;
			counters.accum5 = t ^ (counters.accum5 ^ t) - delta;
			counters.accum6 += delta * resources.Get(ResourceType.TreasureKeys);
		}
		
		public void ResetCounters()
		{
			SetupCounters();
		}
		
		[Conditional("COUNTER_CHECKS")]
		public void CheckCounters(object type, object subtype = null)
		{
			UserCounters cc = new UserCounters();
			SetCounters(cc);

			bool isSame = cc.accum1 != counters.accum1 
				|| cc.accum2 != counters.accum2
				|| cc.accum3 != counters.accum3
				|| cc.accum4 != counters.accum4
				|| cc.accum5 != counters.accum5
				|| cc.accum6 != counters.accum6
				|| cc.accum7 != counters.accum7;
			if (isSame)
			{
				var log = Logger.Start().Write("Counter check fail on ").Write(type);
				if (subtype != null) log.Write('-').Write(subtype);
				
				log.Write("\n\tref1=").WriteRaw(cc.accum1).Write(" prof1=").WriteRaw(counters.accum1)
					.Write("\n\tref2=").WriteRaw(cc.accum2).Write(" prof2=").WriteRaw(counters.accum2)
					.Write("\n\tref3=").WriteRaw(cc.accum3).Write(" prof3=").WriteRaw(counters.accum3)
					.Write("\n\tref4=").WriteRaw(cc.accum4).Write(" prof4=").WriteRaw(counters.accum4)
					.Write("\n\tref5=").WriteRaw(cc.accum5).Write(" prof5=").WriteRaw(counters.accum5)
					.Write("\n\tref6=").WriteRaw(cc.accum6).Write(" prof6=").WriteRaw(counters.accum6)
					.Write("\n\tref7=").WriteRaw(cc.accum7).Write(" prof7=").WriteRaw(counters.accum7);
				Logger.ErrorCh("count", ErrorCodes.CounterFail, log);
			} else if (lastFailed) {
				Logger.InfoCh("count", "Counters ok again from", type);
			}

			lastFailed = isSame;
		}
	}
}
