/*
 * Holds a player's saved profile and converts it to and from keyed fields on a ProtoInput or
 * ProtoOutput stream. ReadKey handles one key per call: it assigns scalars directly and replaces
 * arrays and nested objects wholesale with what the readers return. Write emits fields in
 * ascending key order and mostly leaves out any field still at its initializer, so sparse data
 * reads back with the initializers in place. Each key has to use the same reader and writer
 * variant on both sides; for example, the charge timestamps pair ReadLongZ with WriteZ.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class UserProfileTO : ValvivexItem {
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string LocalClide = "";
		/// <summary>
		/// Array fields start as empty arrays rather than null. A decoded key replaces the whole
		/// array and does not append to it.
		/// </summary>
		public global::pelvotro.pangolin.config.Resource[] Resources = new global::pelvotro.pangolin.config.Resource[0];
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string CurrentVehicleId = "";
		public VehicleProfileTO[] Vehicles = new VehicleProfileTO[0];
		public DroneProfileTO[] Drones = new DroneProfileTO[0];
		public StatEntryTO[] Stats = new StatEntryTO[0];
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string Name = "";
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string ProfileImage = "";
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int Version = 0;
		public UpgradeItem[] ItemUpgrades = new UpgradeItem[0];
		public MissionEntryTO[] Missions = new MissionEntryTO[0];
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public string MissionRank = null;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int MaxKeys = 0;
		/// <remarks>Defaults to: 1.</remarks>
		[DefaultValue(1)] public int LeagueTier = 1;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int LeaguePosition = 0;
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool LeagueBossKilled = false;
		/// <summary>
		/// String lists are read with ReadStrings. In Write, the string, long and uint arrays are
		/// passed with no null check, while the arrays of objects are guarded by a null check.
		/// </summary>
		public string[] CompletedTutorials = new string[0];
		public string[] AvailableVehicles = new string[0];
		public string[] CompletedMissions = new string[0];
		public VideoEntryTO[] VideoEvents = new VideoEntryTO[0];
		public StatEntryTO[] DayStats = new StatEntryTO[0];
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int LastSaveSecs = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int VideoAdsCooldown = 0;
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool IsBot = false;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long RegistrationDateTs = 0L;
		public ActiveBuffTO[] ActiveBuffs = new ActiveBuffTO[0];
		/// <remarks>Defaults to: 0f.</remarks>
		[DefaultValue(0f)] public float KeyChargeProgress = 0f;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public long KeyChargeTsMs = 0L;
		public string[] CompletedOnboardingFlows = new string[0];
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string ServerClide = "";
		public EventEntryTO[] Events = new EventEntryTO[0];
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool RequireNewName = false;
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool IsInMaintenanceMode = false;
		/// <remarks>Defaults to: 0f.</remarks>
		[DefaultValue(0f)] public float JobChargeProgress = 0f;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public long JobChargeTsMs = 0L;
		/// <summary>
		/// Kept alongside the uint array UnlockedSkins at key 63, and the same holds for
		/// UnseenSkinsOld and UnseenSkins. Each one is read and written on its own, and nothing
		/// here copies values between them.
		/// </summary>
		public string[] UnlockedSkinsOld = new string[0];
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string CurrentVehicleTemplateId = "";
		public ShopItemRecordTO[] ShopItemRecords = new ShopItemRecordTO[0];
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long ShopCooldownStart = 0L;
		public string[] UnseenSkinsOld = new string[0];
		public CurrentSubscription[] CurrentSubscriptions = new CurrentSubscription[0];
		public string[] RedeemedDeepLinkRewards = new string[0];
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public UserCounters Counters = null;
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string DeeplinkRef = "";
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public ulong SendId = 0;
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string SanitisedName = "";
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public long ShopNextOfferNotification = 0L;
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool ShopNextOfferNotificationShown = false;
		public PurchaseDayStat[] PurchaseDayStats = new PurchaseDayStat[0];
		public long[] LastLoginTimes = new long[0];
		public PurchaseRecord[] PurchaseRecords = new PurchaseRecord[0];
		public string[] SelectedBoosts = new string[0];
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public UserVault Vault = null;
		/// <summary>
		/// These uint lists use ReadUints on read and are written at keys 62 to 64 with no null
		/// check.
		/// </summary>
		public uint[] UnlockedBodies = new uint[0];
		public uint[] UnlockedSkins = new uint[0];
		public uint[] UnseenSkins = new uint[0];
		public AccountMigrationRecord[] AccountMigrationRecords = new AccountMigrationRecord[0];
		public BoxedGachaRecordTO[] BoxedGachaRecords = new BoxedGachaRecordTO[0];
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public UserHolidayModel holidayModel = null;
	
		public UserProfileTO() {}

		/// <summary>
		/// Hands root to the ValvivexItem base. The field initializers are the same whichever
		/// constructor is used.
		/// </summary>
		public UserProfileTO(ValvivexRoot root) : base(root) {}
	
		/// <summary>
		/// Every case overwrites one member, so if a key appears twice, the last value wins. Keys
		/// with no case, such as 5, 15, 19, 29, 33, 41, 42 and 44, fall to Skip, so data that
		/// carries them still loads.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.LocalClide = _input.ReadString();
				break;
			case 2:
				// ReadObjects gets the element type, and its result is cast to the typed array. If
				// the result is not exactly that array type, the cast throws.
				this.Resources = (global::pelvotro.pangolin.config.Resource[])_input.ReadObjects(typeof(global::pelvotro.pangolin.config.Resource));
				break;
			case 3:
				this.CurrentVehicleId = _input.ReadString();
				break;
			case 4:
				this.Vehicles = (VehicleProfileTO[])_input.ReadObjects(typeof(VehicleProfileTO));
				break;
			case 6:
				this.Drones = (DroneProfileTO[])_input.ReadObjects(typeof(DroneProfileTO));
				break;
			case 7:
				this.Stats = (StatEntryTO[])_input.ReadObjects(typeof(StatEntryTO));
				break;
			case 8:
				this.Name = _input.ReadString();
				break;
			case 9:
				this.ProfileImage = _input.ReadString();
				break;
			case 10:
				this.Version = _input.ReadInt();
				break;
			case 11:
				this.ItemUpgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
				break;
			case 12:
				this.Missions = (MissionEntryTO[])_input.ReadObjects(typeof(MissionEntryTO));
				break;
			case 13:
				// MissionRank starts as null rather than an empty string. When key 13 is absent,
				// it stays null.
				this.MissionRank = _input.ReadString();
				break;
			case 14:
				this.MaxKeys = _input.ReadInt();
				break;
			case 16:
				// LeagueTier starts at 1, and Write skips the value 1. So a profile at tier 1
				// stores nothing for key 16 and still reads back as 1.
				this.LeagueTier = _input.ReadInt();
				break;
			case 17:
				this.LeaguePosition = _input.ReadInt();
				break;
			case 18:
				this.LeagueBossKilled = _input.ReadBool();
				break;
			case 20:
				this.CompletedTutorials = _input.ReadStrings();
				break;
			case 21:
				this.AvailableVehicles = _input.ReadStrings();
				break;
			case 22:
				this.CompletedMissions = _input.ReadStrings();
				break;
			case 23:
				this.VideoEvents = (VideoEntryTO[])_input.ReadObjects(typeof(VideoEntryTO));
				break;
			case 24:
				this.DayStats = (StatEntryTO[])_input.ReadObjects(typeof(StatEntryTO));
				break;
			case 25:
				this.LastSaveSecs = _input.ReadInt();
				break;
			case 26:
				this.VideoAdsCooldown = _input.ReadInt();
				break;
			case 27:
				this.IsBot = _input.ReadBool();
				break;
			case 28:
				this.RegistrationDateTs = _input.ReadLong();
				break;
			case 30:
				this.ActiveBuffs = (ActiveBuffTO[])_input.ReadObjects(typeof(ActiveBuffTO));
				break;
			case 31:
				// The charge progress is a float, and its timestamp at key 32 uses the Z reader.
				// Both must match the writes at keys 31 and 32.
				this.KeyChargeProgress = _input.ReadFloat();
				break;
			case 32:
				this.KeyChargeTsMs = _input.ReadLongZ();
				break;
			case 34:
				this.CompletedOnboardingFlows = _input.ReadStrings();
				break;
			case 35:
				this.ServerClide = _input.ReadString();
				break;
			case 36:
				this.RequireNewName = _input.ReadBool();
				break;
			case 37:
				this.IsInMaintenanceMode = _input.ReadBool();
				break;
			case 38:
				this.JobChargeProgress = _input.ReadFloat();
				break;
			case 39:
				this.JobChargeTsMs = _input.ReadLongZ();
				break;
			case 40:
				this.Events = (EventEntryTO[])_input.ReadObjects(typeof(EventEntryTO));
				break;
			case 43:
				this.UnlockedSkinsOld = _input.ReadStrings();
				break;
			case 45:
				this.CurrentVehicleTemplateId = _input.ReadString();
				break;
			case 46:
				this.ShopItemRecords = (ShopItemRecordTO[])_input.ReadObjects(typeof(ShopItemRecordTO));
				break;
			case 47:
				this.ShopCooldownStart = _input.ReadLong();
				break;
			case 48:
				this.UnseenSkinsOld = _input.ReadStrings();
				break;
			case 49:
				this.CurrentSubscriptions = (CurrentSubscription[])_input.ReadObjects(typeof(CurrentSubscription));
				break;
			case 50:
				this.RedeemedDeepLinkRewards = _input.ReadStrings();
				break;
			case 51:
				// A single nested object is read with ReadObject and replaces the null default.
				// When key 51 is absent, Counters stays null.
				this.Counters = (UserCounters)_input.ReadObject(typeof(UserCounters));
				break;
			case 52:
				this.DeeplinkRef = _input.ReadString();
				break;
			case 53:
				// SendId is an unsigned 64-bit value, read with ReadUlong and written at key 53
				// only when it is non-zero.
				this.SendId = _input.ReadUlong();
				break;
			case 54:
				this.SanitisedName = _input.ReadString();
				break;
			case 55:
				this.ShopNextOfferNotification = _input.ReadLong();
				break;
			case 56:
				this.ShopNextOfferNotificationShown = _input.ReadBool();
				break;
			case 57:
				this.PurchaseDayStats = (PurchaseDayStat[])_input.ReadObjects(typeof(PurchaseDayStat));
				break;
			case 58:
				// ReadLongs fills the whole list of login times in one call and replaces the
				// previous array.
				this.LastLoginTimes = _input.ReadLongs();
				break;
			case 59:
				this.PurchaseRecords = (PurchaseRecord[])_input.ReadObjects(typeof(PurchaseRecord));
				break;
			case 60:
				this.SelectedBoosts = _input.ReadStrings();
				break;
			case 61:
				this.Vault = (UserVault)_input.ReadObject(typeof(UserVault));
				break;
			case 62:
				this.UnlockedBodies = _input.ReadUints();
				break;
			case 63:
				this.UnlockedSkins = _input.ReadUints();
				break;
			case 64:
				this.UnseenSkins = _input.ReadUints();
				break;
			case 65:
				this.AccountMigrationRecords = (AccountMigrationRecord[])_input.ReadObjects(typeof(AccountMigrationRecord));
				break;
			case 66:
				this.BoxedGachaRecords = (BoxedGachaRecordTO[])_input.ReadObjects(typeof(BoxedGachaRecordTO));
				break;
			case 67:
				this.holidayModel = (UserHolidayModel)_input.ReadObject(typeof(UserHolidayModel));
				break;
			default:
				// Unknown keys are consumed by Skip, so reading can continue with the next key.
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			// IsNullOrEmpty makes null and "" behave the same: neither is written, and both read
			// back as the "" initializer.
			if (!String.IsNullOrEmpty(this.LocalClide)) _output.Write(1, this.LocalClide);
			// Only null is filtered here. An empty array is still passed to Write.
			if (this.Resources != null) _output.Write(2, this.Resources);
			if (!String.IsNullOrEmpty(this.CurrentVehicleId)) _output.Write(3, this.CurrentVehicleId);
			if (this.Vehicles != null) _output.Write(4, this.Vehicles);
			if (this.Drones != null) _output.Write(6, this.Drones);
			if (this.Stats != null) _output.Write(7, this.Stats);
			if (!String.IsNullOrEmpty(this.Name)) _output.Write(8, this.Name);
			if (!String.IsNullOrEmpty(this.ProfileImage)) _output.Write(9, this.ProfileImage);
			if (this.Version != 0) _output.Write(10, this.Version);
			if (this.ItemUpgrades != null) _output.Write(11, this.ItemUpgrades);
			if (this.Missions != null) _output.Write(12, this.Missions);
			// Only the empty string is excluded here. A null MissionRank, which is its
			// initializer, is not filtered by this check.
			if (this.MissionRank != String.Empty) _output.Write(13, this.MissionRank);
			if (this.MaxKeys != 0) _output.Write(14, this.MaxKeys);
			// The check is against 1 to match the initializer. For example, tier 0 is written,
			// while tier 1 is not.
			if (this.LeagueTier != 1) _output.Write(16, this.LeagueTier);
			if (this.LeaguePosition != 0) _output.Write(17, this.LeaguePosition);
			if (this.LeagueBossKilled != false) _output.Write(18, this.LeagueBossKilled);
			// Written with no guard, so these lists are passed to Write even when they are empty.
			_output.Write(20, this.CompletedTutorials);
			_output.Write(21, this.AvailableVehicles);
			_output.Write(22, this.CompletedMissions);
			if (this.VideoEvents != null) _output.Write(23, this.VideoEvents);
			if (this.DayStats != null) _output.Write(24, this.DayStats);
			if (this.LastSaveSecs != 0) _output.Write(25, this.LastSaveSecs);
			if (this.VideoAdsCooldown != 0) _output.Write(26, this.VideoAdsCooldown);
			if (this.IsBot != false) _output.Write(27, this.IsBot);
			if (this.RegistrationDateTs != 0L) _output.Write(28, this.RegistrationDateTs);
			if (this.ActiveBuffs != null) _output.Write(30, this.ActiveBuffs);
			// With float comparison, -0f equals 0f, so it is skipped, while NaN is not equal to
			// 0f, so it is written.
			if (this.KeyChargeProgress != 0f) _output.Write(31, this.KeyChargeProgress);
			// WriteZ pairs with ReadLongZ at key 32. Changing either side alone would corrupt the
			// timestamp on read back.
			if (this.KeyChargeTsMs != 0L) _output.WriteZ(32, this.KeyChargeTsMs);
			_output.Write(34, this.CompletedOnboardingFlows);
			if (!String.IsNullOrEmpty(this.ServerClide)) _output.Write(35, this.ServerClide);
			if (this.RequireNewName != false) _output.Write(36, this.RequireNewName);
			if (this.IsInMaintenanceMode != false) _output.Write(37, this.IsInMaintenanceMode);
			if (this.JobChargeProgress != 0f) _output.Write(38, this.JobChargeProgress);
			if (this.JobChargeTsMs != 0L) _output.WriteZ(39, this.JobChargeTsMs);
			if (this.Events != null) _output.Write(40, this.Events);
			_output.Write(43, this.UnlockedSkinsOld);
			if (!String.IsNullOrEmpty(this.CurrentVehicleTemplateId)) _output.Write(45, this.CurrentVehicleTemplateId);
			if (this.ShopItemRecords != null) _output.Write(46, this.ShopItemRecords);
			if (this.ShopCooldownStart != 0L) _output.Write(47, this.ShopCooldownStart);
			_output.Write(48, this.UnseenSkinsOld);
			if (this.CurrentSubscriptions != null) _output.Write(49, this.CurrentSubscriptions);
			_output.Write(50, this.RedeemedDeepLinkRewards);
			// Counters, Vault and holidayModel, the single nested objects, are the only fields
			// written through the three-argument overload, each passing true.
			if (this.Counters != null) _output.Write(51, this.Counters, true);
			if (!String.IsNullOrEmpty(this.DeeplinkRef)) _output.Write(52, this.DeeplinkRef);
			// SendId is a ulong, so any non-zero value, including ones above long's range, is
			// written.
			if (this.SendId != 0) _output.Write(53, this.SendId);
			if (!String.IsNullOrEmpty(this.SanitisedName)) _output.Write(54, this.SanitisedName);
			if (this.ShopNextOfferNotification != 0L) _output.Write(55, this.ShopNextOfferNotification);
			if (this.ShopNextOfferNotificationShown != false) _output.Write(56, this.ShopNextOfferNotificationShown);
			if (this.PurchaseDayStats != null) _output.Write(57, this.PurchaseDayStats);
			// The login times are written as a long array with no null check.
			_output.Write(58, this.LastLoginTimes);
			if (this.PurchaseRecords != null) _output.Write(59, this.PurchaseRecords);
			_output.Write(60, this.SelectedBoosts);
			if (this.Vault != null) _output.Write(61, this.Vault, true);
			_output.Write(62, this.UnlockedBodies);
			_output.Write(63, this.UnlockedSkins);
			_output.Write(64, this.UnseenSkins);
			if (this.AccountMigrationRecords != null) _output.Write(65, this.AccountMigrationRecords);
			if (this.BoxedGachaRecords != null) _output.Write(66, this.BoxedGachaRecords);
			// Key 67 is the highest key. holidayModel is written only when it is not null, and
			// when it is absent it stays null on read.
			if (this.holidayModel != null) _output.Write(67, this.holidayModel, true);
		}
	}
}
