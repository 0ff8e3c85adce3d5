using System;
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// One holiday: a seasonal tournament shown from its show date. Each player's registration opens at a point
	/// of the registration stagger (by clide) and closes at the registration end; the leaderboard groups run for
	/// the leaderboard duration, starting no earlier than the end of the open registration; the results are shown
	/// until the holiday hides.
	/// </summary>
	public class HolidayConfig : ValvivexItem
	{
		[DefaultValue("")]
		public string id = string.Empty;
		[DefaultValue(0L)]
		public long showDateMsecs;
		[DefaultValue(null)]
		public HolidayTimings timings;
		[DefaultValue(null)]
		public HolidayMechanics mechanics;
		[DefaultValue(null)]
		public HolidayFlavour flavour;

		public HolidayConfig()
		{}

		public HolidayConfig(ValvivexRoot root) : base(root)
		{}

		[JsonIgnore]
		public DateTime showDate
		{
			get { return showDateMsecs.UnixMsToDateTime(); }
			set { showDateMsecs = value.DateTimeToUnixMs(); }
		}

		public DateTime GetShowDate()
		{
			return showDate;
		}

		private DateTime GetRegistrationStart()
		{
			return showDate + timings.visibleDuration;
		}

		// Each player's registration opens at their own point of the stagger, the same for a clide on every device.
		public DateTime GetHolidayStartFor(string clide)
		{
			long staggerMs = (long)timings.registrationStagger.TotalMilliseconds;
			if (staggerMs <= 0 || string.IsNullOrEmpty(clide))
			{
				return GetRegistrationStart();
			}

			uint hash = 17;
			foreach (char c in clide)
			{
				hash = unchecked(hash * 31 + c);
			}
			return GetRegistrationStart().AddMilliseconds(hash % staggerMs);
		}

		public DateTime GetHolidayRegistrationOpenEnd()
		{
			return GetRegistrationStart() + timings.registrationOpenDuration;
		}

		public DateTime GetHolidayRegistrationEnd()
		{
			return GetRegistrationStart() + timings.registrationDuration;
		}

		public DateTime GetHolidayHide()
		{
			return GetHolidayRegistrationEnd() + timings.leaderboardDuration + timings.leaderboardStabilization + timings.resultsDuration;
		}

		// Whether a change of this stat can change who may enter.
		public bool IsAffectedBy(StatType stat)
		{
			return mechanics != null && IsAffectedBy(mechanics.entryRequirements, stat);
		}

		private static bool IsAffectedBy(Requirement[] requirements, StatType stat)
		{
			if (requirements == null)
			{
				return false;
			}

			foreach (Requirement requirement in requirements)
			{
				var statRequirement = requirement as StatRequirement;
				if (statRequirement != null && statRequirement.StatCondition != null && statRequirement.StatCondition.Stat == stat)
				{
					return true;
				}

				var orList = requirement as OrListRequirement;
				if (orList != null && IsAffectedBy(orList.Requirements, stat))
				{
					return true;
				}
			}
			return false;
		}

		// The vehicle's upgrades that come free, the first of each type.
		public pelvotro.pangolin.model.UpgradeItem[] MakeFreeUpgradeItems()
		{
			var items = new List<pelvotro.pangolin.model.UpgradeItem>();
			foreach (HolidayVehicleUpgrade upgrade in mechanics.GetVehicleUpgrades())
			{
				if (upgrade.IsFree() && !items.Exists(i => i.upgradeType == upgrade.upgradeType))
				{
					items.Add(new pelvotro.pangolin.model.UpgradeItem { upgradeType = upgrade.upgradeType, level = upgrade.level, stars = upgrade.stars });
				}
			}
			return items.ToArray();
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				case 1: id = _input.ReadString(); break;
				case 2: showDateMsecs = _input.ReadLong(); break;
				case 3: timings = (HolidayTimings)_input.ReadObject(typeof(HolidayTimings)); break;
				case 4: mechanics = (HolidayMechanics)_input.ReadObject(typeof(HolidayMechanics)); break;
				case 5: flavour = (HolidayFlavour)_input.ReadObject(typeof(HolidayFlavour)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (!string.IsNullOrEmpty(id)) _output.Write(1, id);
			if (showDateMsecs != 0) _output.Write(2, showDateMsecs);
			if (timings != null) _output.Write(3, timings, true);
			if (mechanics != null) _output.Write(4, mechanics, true);
			if (flavour != null) _output.Write(5, flavour, true);
		}
	}
}
