/*
 * Holds the configuration for one league room: its tier, boss details and artwork names, entries,
 * rewards and the zones it uses. It serializes all of this to and from a keyed stream with keys 1
 * to 21. ReadKey assigns one field per key, and Write emits the same keys in ascending order,
 * skipping strings that are null or empty, numbers that are zero and arrays that are null. Two
 * fields are references by id, BossVehicle_id and Zones_id, resolved through the GameConfig
 * database and cached in private fields. id and Zones_id are the only fields written every time.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LeagueRoomTemplate : ValvivexItem {
        [DefaultValue(0)]
        public int Tier = 0;
        /// <summary>
        /// Read with ReadLongZ and written with WriteZ; a change to one side needs the same change
        /// on the other.
        /// </summary>
        [DefaultValue(0L)]
        public long BossScoreToBeat = 0;
        /// <summary>
        /// Cache behind BossVehicle, filled from BossVehicle_id on demand.
        /// </summary>
        private VehicleTemplate _BossVehicle;
        [DefaultValue(0)]
        public int RivalLevel = 0;
        /// <summary>
        /// Cache behind Zones; null means the ids have not been resolved yet.
        /// </summary>
        private ZoneTemplate[] _Zones;
        /// <summary>
        /// Unlike Tier and RivalLevel, CityPath uses the plain ReadInt and Write pair rather than
        /// the Z variants.
        /// </summary>
        [DefaultValue(0)]
        public int CityPath = 0;
        /// <summary>
        /// Has no DefaultValue attribute and is written by Write even when empty.
        /// </summary>
        public string id = string.Empty;
        [DefaultValue("")]
        public string Name = string.Empty;
        /// <summary>
        /// Entries and Rewards are skipped by Write only when null; an empty array is still handed
        /// to the output.
        /// </summary>
        public LeagueRoomEntryTemplate[] Entries = new LeagueRoomEntryTemplate[0];
        [DefaultValue("")]
        public string BossName = string.Empty;
        [DefaultValue("")]
        public string BossPortrait = string.Empty;
        [DefaultValue("")]
        public string BossVehicle_id = string.Empty;
        [DefaultValue("")]
        public string Description = string.Empty;
        [DefaultValue("")]
        public string Subtitle = string.Empty;
        [DefaultValue("")]
        public string BackgroundSprite = string.Empty;
        [DefaultValue("")]
        public string Complete = string.Empty;
        public Resource[] Rewards = new Resource[0];
        /// <summary>
        /// Holds the ids behind Zones. Write sends this array under key 15 with no null check.
        /// </summary>
        public String[] Zones_id = new String[0];
        [DefaultValue("")]
        public string GangIcon = string.Empty;
        [DefaultValue("")]
        public string WheelIcon = string.Empty;
        [DefaultValue("")]
        public string LeaderboardSprite = string.Empty;
        [DefaultValue("")]
        public string BossMiniPortrait = string.Empty;
        [DefaultValue("")]
        public string BossPortrait_Half = string.Empty;
        public LeagueRoomTemplate() {}
        public LeagueRoomTemplate(ValvivexRoot root) : base(root) {}
        [JsonIgnore]
        public VehicleTemplate BossVehicle {
            get {
                // The lookup runs only when _IsPropertyDirty reports the cached vehicle out of
                // step with BossVehicle_id; otherwise the cached object is returned.
                if (this._IsPropertyDirty(this._BossVehicle, this.BossVehicle_id)) {
                    this._BossVehicle = this.GetDb<GameConfig>().GetLeagueBossVehicleDatabaseById(this.BossVehicle_id);
                }
                return this._BossVehicle;
            }
            set {
                // Setting null clears the id to empty, so Write then drops key 8.
                this.BossVehicle_id = value != null ? value.id : String.Empty;
                this._BossVehicle = value;
            }
        }
        [JsonIgnore]
        public ZoneTemplate[] Zones {
            get {
                // Resolution happens once. After the first read, later changes to Zones_id,
                // including those made by ReadKey for key 15, leave the cached array in place
                // until the setter replaces it.
                if (this._Zones == null) {
                    this._Zones = this.GetDb<GameConfig>().GetZoneDatabaseList(this.Zones_id);
                }
                return this._Zones;
            }
            set {
                // _GetListIds turns the given templates into ids with the supplied selector, so
                // Zones_id and the cache are set together.
                this.Zones_id = this._GetListIds<ZoneTemplate>(value, (o => o.id));
                this._Zones = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    // Tier, RivalLevel and BossScoreToBeat use the Z read calls, matched by WriteZ
                    // in Write.
                    this.Tier = _input.ReadIntZ();
                    break;
                case 3:
                    this.Name = _input.ReadString();
                    break;
                case 4:
                    this.Entries = (LeagueRoomEntryTemplate[])_input.ReadObjects(typeof(LeagueRoomEntryTemplate));
                    break;
                case 5:
                    this.BossScoreToBeat = _input.ReadLongZ();
                    break;
                case 6:
                    this.BossName = _input.ReadString();
                    break;
                case 7:
                    this.BossPortrait = _input.ReadString();
                    break;
                case 8:
                    this.BossVehicle_id = _input.ReadString();
                    break;
                case 9:
                    this.Description = _input.ReadString();
                    break;
                case 10:
                    this.Subtitle = _input.ReadString();
                    break;
                case 11:
                    this.BackgroundSprite = _input.ReadString();
                    break;
                case 12:
                    this.Complete = _input.ReadString();
                    break;
                case 13:
                    this.Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                    break;
                case 14:
                    this.RivalLevel = _input.ReadIntZ();
                    break;
                case 15:
                    this.Zones_id = _input.ReadStrings();
                    break;
                case 16:
                    this.CityPath = _input.ReadInt();
                    break;
                case 17:
                    this.GangIcon = _input.ReadString();
                    break;
                case 18:
                    this.WheelIcon = _input.ReadString();
                    break;
                case 19:
                    this.LeaderboardSprite = _input.ReadString();
                    break;
                case 20:
                    this.BossMiniPortrait = _input.ReadString();
                    break;
                case 21:
                    this.BossPortrait_Half = _input.ReadString();
                    break;
                // Keys outside 1 to 21 are skipped, leaving the fields as they were.
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            // Written with no emptiness check, so even an empty id goes out under key 1.
            _output.Write(1, this.id);
            if (this.Tier != 0) {
                _output.WriteZ(2, this.Tier);
            }
            if (!String.IsNullOrEmpty(this.Name)) {
                _output.Write(3, this.Name);
            }
            if (this.Entries != null) {
                _output.Write(4, this.Entries);
            }
            if (this.BossScoreToBeat != 0L) {
                _output.WriteZ(5, this.BossScoreToBeat);
            }
            if (!String.IsNullOrEmpty(this.BossName)) {
                _output.Write(6, this.BossName);
            }
            if (!String.IsNullOrEmpty(this.BossPortrait)) {
                _output.Write(7, this.BossPortrait);
            }
            if (!String.IsNullOrEmpty(this.BossVehicle_id)) {
                _output.Write(8, this.BossVehicle_id);
            }
            if (!String.IsNullOrEmpty(this.Description)) {
                _output.Write(9, this.Description);
            }
            if (!String.IsNullOrEmpty(this.Subtitle)) {
                _output.Write(10, this.Subtitle);
            }
            if (!String.IsNullOrEmpty(this.BackgroundSprite)) {
                _output.Write(11, this.BackgroundSprite);
            }
            if (!String.IsNullOrEmpty(this.Complete)) {
                _output.Write(12, this.Complete);
            }
            if (this.Rewards != null) {
                _output.Write(13, this.Rewards);
            }
            if (this.RivalLevel != 0) {
                _output.WriteZ(14, this.RivalLevel);
            }
            // Written with no null check, unlike Entries and Rewards.
            _output.Write(15, this.Zones_id);
            if (this.CityPath != 0) {
                _output.Write(16, this.CityPath);
            }
            if (!String.IsNullOrEmpty(this.GangIcon)) {
                _output.Write(17, this.GangIcon);
            }
            if (!String.IsNullOrEmpty(this.WheelIcon)) {
                _output.Write(18, this.WheelIcon);
            }
            if (!String.IsNullOrEmpty(this.LeaderboardSprite)) {
                _output.Write(19, this.LeaderboardSprite);
            }
            if (!String.IsNullOrEmpty(this.BossMiniPortrait)) {
                _output.Write(20, this.BossMiniPortrait);
            }
            if (!String.IsNullOrEmpty(this.BossPortrait_Half)) {
                _output.Write(21, this.BossPortrait_Half);
            }
        }
    }
}
