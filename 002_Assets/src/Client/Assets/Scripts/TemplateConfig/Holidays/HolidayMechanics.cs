/*
 * Holds one holiday's play rules and moves them through the proto stream. ReadKey sets one field
 * per numbered key. Write emits the same keys but leaves out each field that holds its default, so
 * a field that was never sent reads back as its initializer's value. The vehicle and race zone are
 * kept as ids and turned into templates from GameConfig when their properties are read, and the
 * result is cached between lookups.
 */
using System.ComponentModel;
using JsonFx.Json;
using pelvotro.pangolin.model;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// How a holiday plays: who may enter and what it costs, what joining sets, the vehicle and its upgrades, the
	/// race it runs, the stat its leaderboards rank by, the size of its leaderboard groups and its reward tiers.
	/// </summary>
	public class HolidayMechanics : ValvivexItem
	{
		[DefaultValue("")]
		public string id = string.Empty;
		public Requirement[] entryRequirements = new Requirement[0];
		[DefaultValue(null)]
		public Resource entryCost;
		public Resource[] joinSetResources = new Resource[0];
		public StatEntryTO[] joinSetStats = new StatEntryTO[0];
		public HolidayRewardTier[] rewardTiers = new HolidayRewardTier[0];
		public HolidayVehicleUpgrade[] vehicleUpgrades = new HolidayVehicleUpgrade[0];
		[DefaultValue("")]
		public string playerVehicle_id = string.Empty;
		[DefaultValue("")]
		public string raceZone_id = string.Empty;
		[DefaultValue(StatType.HolidayScore)]
		public StatType leaderboardStat = StatType.HolidayScore;
		[DefaultValue(StatType.HolidayScore)]
		public StatType raceScoreStat = StatType.HolidayScore;
		[DefaultValue(0)]
		public int groupSize;
		[DefaultValue(false)]
		public bool useBoosts;
		/// <summary>
		/// -1 is the default and is never written; any other value, 0 included, goes out under key
		/// 14 through WriteZ and comes back through ReadIntZ, so both ends must use the Z pair.
		/// </summary>
		[DefaultValue(-1)]
		public int maxContinues = -1;

		private VehicleTemplate _playerVehicle;
		[JsonIgnore]
		public VehicleTemplate playerVehicle
		{
			get
			{
				// GameConfig is asked again only when _IsPropertyDirty returns true for the cache
				// and playerVehicle_id; otherwise the cached template is returned as is.
				if (_IsPropertyDirty(_playerVehicle, playerVehicle_id))
				{
					_playerVehicle = GetDb<GameConfig>().GetPlayerVehicleDatabaseById(playerVehicle_id);
				}
				return _playerVehicle;
			}
		}

		private ZoneTemplate _raceZone;
		[JsonIgnore]
		public ZoneTemplate raceZone
		{
			get
			{
				if (_IsPropertyDirty(_raceZone, raceZone_id))
				{
					_raceZone = GetDb<GameConfig>().GetZoneDatabaseById(raceZone_id);
				}
				return _raceZone;
			}
		}

		public HolidayMechanics()
		{}

		public HolidayMechanics(ValvivexRoot root) : base(root)
		{}

		/// <summary>
		/// Gives callers an empty array when vehicleUpgrades is null, so they can loop over it
		/// without a null check.
		/// </summary>
		public HolidayVehicleUpgrade[] GetVehicleUpgrades()
		{
			return vehicleUpgrades ?? new HolidayVehicleUpgrade[0];
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1: id = _input.ReadString(); break;
				case 2: entryRequirements = (Requirement[])_input.ReadObjects(typeof(Requirement), Requirement.ReadAndCreate); break;
				case 3: entryCost = (Resource)_input.ReadObject(typeof(Resource)); break;
				case 4: joinSetResources = (Resource[])_input.ReadObjects(typeof(Resource)); break;
				case 5: joinSetStats = (StatEntryTO[])_input.ReadObjects(typeof(StatEntryTO)); break;
				case 6: rewardTiers = (HolidayRewardTier[])_input.ReadObjects(typeof(HolidayRewardTier)); break;
				case 7: vehicleUpgrades = (HolidayVehicleUpgrade[])_input.ReadObjects(typeof(HolidayVehicleUpgrade)); break;
				case 8: playerVehicle_id = _input.ReadString(); break;
				case 9: raceZone_id = _input.ReadString(); break;
				case 10: leaderboardStat = (StatType)_input.ReadUint(); break;
				case 11: raceScoreStat = (StatType)_input.ReadUint(); break;
				case 12: groupSize = _input.ReadInt(); break;
				case 13: useBoosts = _input.ReadBool(); break;
				case 14: maxContinues = _input.ReadIntZ(); break;
				// Unknown keys are skipped rather than failing, so data with extra keys still
				// loads, but their values are dropped on the next Write.
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (!string.IsNullOrEmpty(id)) _output.Write(1, id);
			// Array fields are tested only for null, not for being empty, unlike the strings and
			// numbers, which are skipped at their defaults.
			if (entryRequirements != null) _output.Write(2, (ProtoItem[])entryRequirements);
			if (entryCost != null) _output.Write(3, entryCost, true);
			if (joinSetResources != null) _output.Write(4, (ProtoItem[])joinSetResources);
			if (joinSetStats != null) _output.Write(5, (ProtoItem[])joinSetStats);
			if (rewardTiers != null) _output.Write(6, (ProtoItem[])rewardTiers);
			if (vehicleUpgrades != null) _output.Write(7, (ProtoItem[])vehicleUpgrades);
			if (!string.IsNullOrEmpty(playerVehicle_id)) _output.Write(8, playerVehicle_id);
			if (!string.IsNullOrEmpty(raceZone_id)) _output.Write(9, raceZone_id);
			// Enums travel as uint; HolidayScore, the default for both stats, is left out and
			// comes back from the field initializer when key 10 or 11 is missing.
			if (leaderboardStat != StatType.HolidayScore) _output.Write(10, (uint)leaderboardStat);
			if (raceScoreStat != StatType.HolidayScore) _output.Write(11, (uint)raceScoreStat);
			if (groupSize != 0) _output.Write(12, groupSize);
			if (useBoosts) _output.Write(13, useBoosts);
			if (maxContinues != -1) _output.WriteZ(14, maxContinues);
		}
	}
}
