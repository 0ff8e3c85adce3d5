/*
 * Records the holiday the player registered for, stored in the profile. It is read and written as
 * proto fields 1 to 7, and times are kept as Unix milliseconds behind DateTime properties. Write
 * leaves out scalar fields still at their defaults. The upgrades array is written whenever it is
 * non-null, even when empty. A default instance has an empty upgrades array, not a null one.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.model {
	/// <summary>The holiday the player registered for, kept in the profile: its leaderboard group and times, whether
	/// its rewards were claimed, the last onboarding flow shown, and the upgrades bought for its vehicle.</summary>
	public class UserHolidayModel : ProtoItem {
		[DefaultValue("")] public string holidayId = "";
		[DefaultValue("")] public string leaderboardGroupId = "";
		[DefaultValue(0L)] public long leaderboardStartTimeMsecs = 0L;
		[DefaultValue(0L)] public long leaderboardEndTimeMsecs = 0L;
		[DefaultValue(false)] public bool rewardClaimed = false;
		[DefaultValue(HolidayModelTutorial.None)] public HolidayModelTutorial lastTutorialShown = HolidayModelTutorial.None;
		/// <summary>
		/// Starts as an empty array, so code that reads it needs no null check unless a caller sets
		/// it to null.
		/// </summary>
		public UpgradeItem[] vehicleUpgrades = new UpgradeItem[0];

		public UserHolidayModel() {}

		/// <summary>
		/// Both DateTime views are JsonIgnore, so only the millisecond fields are stored in JSON;
		/// setting one converts at once.
		/// </summary>
		[JsonIgnore]
		public DateTime leaderboardStartTime {
			get { return DateUtils.UnixMsToDateTime(leaderboardStartTimeMsecs); }
			set { leaderboardStartTimeMsecs = DateUtils.DateTimeToUnixMs(value); }
		}

		[JsonIgnore]
		public DateTime leaderboardEndTime {
			get { return DateUtils.UnixMsToDateTime(leaderboardEndTimeMsecs); }
			set { leaderboardEndTimeMsecs = DateUtils.DateTimeToUnixMs(value); }
		}

		/// <summary>
		/// Unknown keys are skipped, so data with extra fields still reads.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1: this.holidayId = _input.ReadString(); break;
			case 2: this.leaderboardGroupId = _input.ReadString(); break;
			case 3: this.leaderboardStartTimeMsecs = _input.ReadLong(); break;
			case 4: this.leaderboardEndTimeMsecs = _input.ReadLong(); break;
			case 5: this.rewardClaimed = _input.ReadBool(); break;
			// An int that matches no HolidayModelTutorial value is stored as cast.
			case 6: this.lastTutorialShown = (HolidayModelTutorial)_input.ReadInt(); break;
			// ReadObjects returns an object that is cast to UpgradeItem[]; a different runtime
			// type would throw InvalidCastException here.
			case 7: this.vehicleUpgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem)); break;
			default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output) {
			// A null or empty id is skipped, and both read back as the empty default.
			if (!String.IsNullOrEmpty(this.holidayId)) _output.Write(1, this.holidayId);
			if (!String.IsNullOrEmpty(this.leaderboardGroupId)) _output.Write(2, this.leaderboardGroupId);
			if (this.leaderboardStartTimeMsecs != 0L) _output.Write(3, this.leaderboardStartTimeMsecs);
			if (this.leaderboardEndTimeMsecs != 0L) _output.Write(4, this.leaderboardEndTimeMsecs);
			// false is the default and is never written, so a missing field 5 reads as not
			// claimed.
			if (this.rewardClaimed) _output.Write(5, this.rewardClaimed);
			if (this.lastTutorialShown != HolidayModelTutorial.None) _output.Write(6, (int)this.lastTutorialShown);
			// Unlike the scalar fields, this is written whenever it is non-null, even when empty;
			// only null is skipped.
			if (this.vehicleUpgrades != null) _output.Write(7, this.vehicleUpgrades);
		}
	}
}
