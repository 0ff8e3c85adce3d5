/*
 * Defines data records that read themselves one numbered field at a time in ReadKey and write
 * themselves in Write, through the valvivex ProtoInput and ProtoOutput types. ReadKey switches on
 * the field number, stores the decoded value, and skips any number it does not know, so extra
 * fields in the input are passed over. For most optional fields, Write leaves out a value equal to
 * the field's initial value, and the reader then keeps that initial value because it never sees
 * the key. ZoneTemplate turns stored id strings into config objects on demand through the
 * GameConfig database. The two alliance data classes nest their own fields inside a reserved
 * polymorphic content field and use a private flag to switch between base fields and their own.
 */
using __Pgr = valvivex;
namespace pelvotro.pangolin.config {
    /// <summary>
    /// Holds a zone's config as plain id strings plus tuning values, and exposes the objects those
    /// ids name through lazily resolved properties. Only the id fields and values are serialized.
    /// The resolved objects are marked JsonIgnore and are not part of the binary Write either.
    /// </summary>
    public class ZoneTemplate : valvivex.ValvivexItem {
        public string id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string name = string.Empty;
        /// <summary>
        /// Ids of the road chunks that the chunks property resolves. The array starts empty rather
        /// than null, so the unconditional Write of field 3 has an array to emit even for a fresh
        /// object.
        /// </summary>
        public string[] chunks_id = new string[0];
        public string[] overlays_id = new string[0];
        /// <summary>
        /// Each single-object id uses an empty string for "no object". This is what the matching
        /// setter stores when it is given null, and it is the value that Write leaves out.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")] public string startChunk_id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string endChunk_id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string transitionChunk_id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool specialZone;
        /// <summary>
        /// Only serialized when non-zero, so a zone read from data without field 9 has a weighting
        /// of 0.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0f)] public float weighting;
        [System.ComponentModel.DefaultValueAttribute("")] public string Fauna_id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(DifficultyType.Scaling)] public DifficultyType enemyDifficulty;
        /// <summary>
        /// The initializer, the DefaultValue attribute and the comparison in Write all use 1.015f.
        /// Leaving the field out on write only round-trips because the reader starts from the same
        /// 1.015f. Any change to this default must be made in all three places.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(1.015f)] public float enemyDifficultyFactor = 1.015f;
        [System.ComponentModel.DefaultValueAttribute(0f)] public float enemyDifficultyFixed;
        [System.ComponentModel.DefaultValueAttribute(DifficultyType.Scaling)] public DifficultyType speedDifficulty;
        /// <summary>
        /// Same pattern as enemyDifficultyFactor, with 0.04f as the default that Write leaves out
        /// and the initializer restores.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(0.04f)] public float speedDifficultyIncreaseFactor = 0.04f;
        [System.ComponentModel.DefaultValueAttribute(0f)] public float speedDifficultyFixed;
        [System.ComponentModel.DefaultValueAttribute(MissionTagType.NA)] public MissionTagType missionTag;
        /// <summary>
        /// Parameterless constructor used when an instance is built without a root.
        /// </summary>
        public ZoneTemplate() {}
        /// <summary>
        /// Passes the root to the base item. GetDb in the lazy properties below presumably looks up
        /// the GameConfig through it, so lookups need an instance that was built with a root.
        /// </summary>
        public ZoneTemplate(__Pgr.ValvivexRoot root) : base (root) {}
        /// <summary>
        /// Cache for the chunks property. It stays null until the first get or an explicit set.
        /// </summary>
        RoadChunkTemplate[] _chunks;
        /// <summary>
        /// Resolves chunks_id into chunk templates on first read only. After that the cached array
        /// is returned even if chunks_id has since been edited directly. Setting this property
        /// keeps the ids and the cache in step.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public RoadChunkTemplate[] chunks {
            get {
                if (this._chunks == null) {
                    // The whole id list is looked up in one call against the road chunk database
                    // of GameConfig.
                    this._chunks = GetDb<pelvotro.pangolin.config.GameConfig>().GetRoadChunkDatabaseList(this.chunks_id);
                }
                return this._chunks;
            }
            set {
                // Rebuilds chunks_id from the id of each template passed in, so serialization
                // reflects the new list. The cache is then replaced with the same array.
                this.chunks_id = _GetListIds(value, delegate(RoadChunkTemplate o) { return o.id; });
                this._chunks = value;
            }
        }
        /// <summary>
        /// Cache for overlays, filled the same way as _chunks but from the overlay database.
        /// </summary>
        RoadChunkTemplate[] _overlays;
        /// <summary>
        /// Works like chunks but resolves against the road overlay list. The element type is still
        /// RoadChunkTemplate.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public RoadChunkTemplate[] overlays {
            get {
                if (this._overlays == null) {
                    // Looks up the overlay ids in the overlay database, not the chunk database
                    // used for chunks.
                    this._overlays = GetDb<pelvotro.pangolin.config.GameConfig>().GetRoadOverlayDatabaseList(this.overlays_id);
                }
                return this._overlays;
            }
            set {
                this.overlays_id = _GetListIds(value, delegate(RoadChunkTemplate o) { return o.id; });
                this._overlays = value;
            }
        }
        /// <summary>
        /// Cached object for startChunk_id. Unlike the array caches, it can be looked up again
        /// later.
        /// </summary>
        RoadChunkTemplate _startChunk;
        /// <summary>
        /// Instead of checking for null, asks _IsPropertyDirty whether the cached template needs a
        /// fresh lookup for the current id. The GameConfig chunk database is only queried in that
        /// case.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public RoadChunkTemplate startChunk {
            get {
                // The cached object and the current id are both passed in, so a direct edit of
                // startChunk_id can be taken into account when deciding whether to look up again.
                if (_IsPropertyDirty(this._startChunk, this.startChunk_id)) {
                    this._startChunk = GetDb<pelvotro.pangolin.config.GameConfig>().GetRoadChunkDatabaseById(this.startChunk_id);
                }
                return this._startChunk;
            }
            set {
                // A null value clears the id to empty rather than null, matching the string.Empty
                // convention that Write checks with IsNullOrEmpty.
                this.startChunk_id = value != null ? value.id : string.Empty;
                this._startChunk = value;
            }
        }
        RoadChunkTemplate _endChunk;
        /// <summary>
        /// Same lookup-on-dirty pattern as startChunk, keyed by endChunk_id.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public RoadChunkTemplate endChunk {
            get {
                if (_IsPropertyDirty(this._endChunk, this.endChunk_id)) {
                    this._endChunk = GetDb<pelvotro.pangolin.config.GameConfig>().GetRoadChunkDatabaseById(this.endChunk_id);
                }
                return this._endChunk;
            }
            set {
                this.endChunk_id = value != null ? value.id : string.Empty;
                this._endChunk = value;
            }
        }
        RoadChunkTemplate _transitionChunk;
        /// <summary>
        /// Same lookup-on-dirty pattern as startChunk, keyed by transitionChunk_id and resolved
        /// from the road chunk database.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public RoadChunkTemplate transitionChunk {
            get {
                if (_IsPropertyDirty(this._transitionChunk, this.transitionChunk_id)) {
                    this._transitionChunk = GetDb<pelvotro.pangolin.config.GameConfig>().GetRoadChunkDatabaseById(this.transitionChunk_id);
                }
                return this._transitionChunk;
            }
            set {
                this.transitionChunk_id = value != null ? value.id : string.Empty;
                this._transitionChunk = value;
            }
        }
        ZoneFaunaTemplate _Fauna;
        /// <summary>
        /// Resolves Fauna_id against the zone fauna database of GameConfig when _IsPropertyDirty
        /// reports a lookup is needed. Setting null clears Fauna_id to empty.
        /// </summary>
        [JsonFx.Json.JsonIgnoreAttribute] public ZoneFaunaTemplate Fauna {
            get {
                if (_IsPropertyDirty(this._Fauna, this.Fauna_id)) {
                    this._Fauna = GetDb<pelvotro.pangolin.config.GameConfig>().GetZoneFaunaDatabaseById(this.Fauna_id);
                }
                return this._Fauna;
            }
            set {
                this.Fauna_id = value != null ? value.id : string.Empty;
                this._Fauna = value;
            }
        }
        /// <summary>
        /// Called once per field key found in the input. Fields absent from the input keep their
        /// initializer values, so the object is only fully populated after every key has been read.
        /// </summary>
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.id = _input.ReadString(); break;
                case 2: this.name = _input.ReadString(); break;
                // Replaces the whole id array. The _chunks cache is not touched here, so an
                // instance whose chunks were already read keeps returning the old templates.
                case 3: this.chunks_id = _input.ReadStrings(); break;
                case 4: this.overlays_id = _input.ReadStrings(); break;
                case 5: this.startChunk_id = _input.ReadString(); break;
                case 6: this.endChunk_id = _input.ReadString(); break;
                case 7: this.transitionChunk_id = _input.ReadString(); break;
                case 8: this.specialZone = _input.ReadBool(); break;
                case 9: this.weighting = _input.ReadFloat(); break;
                case 10: this.Fauna_id = _input.ReadString(); break;
                // Enums travel as unsigned integers and are cast back here. A number with no
                // matching enum member is still stored as that raw value.
                case 20: this.enemyDifficulty = (DifficultyType)_input.ReadUint(); break;
                case 21: this.enemyDifficultyFactor = _input.ReadFloat(); break;
                case 22: this.enemyDifficultyFixed = _input.ReadFloat(); break;
                case 30: this.speedDifficulty = (DifficultyType)_input.ReadUint(); break;
                case 31: this.speedDifficultyIncreaseFactor = _input.ReadFloat(); break;
                case 32: this.speedDifficultyFixed = _input.ReadFloat(); break;
                case 33: this.missionTag = (MissionTagType)_input.ReadUint(); break;
            // Unknown field numbers, such as the unused numbers between 10 and 20, are skipped so
            // input written with extra fields can still be read.
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// Emits fields in ascending key order. id and both id arrays are always written, and every
        /// other field is left out when it equals its initial value, so a fresh object writes only
        /// keys 1, 3 and 4.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.id);
            if (!string.IsNullOrEmpty(this.name)) {
                _output.Write(2, this.name);
            }
            _output.Write(3, this.chunks_id);
            _output.Write(4, this.overlays_id);
            if (!string.IsNullOrEmpty(this.startChunk_id)) {
                _output.Write(5, this.startChunk_id);
            }
            if (!string.IsNullOrEmpty(this.endChunk_id)) {
                _output.Write(6, this.endChunk_id);
            }
            if (!string.IsNullOrEmpty(this.transitionChunk_id)) {
                _output.Write(7, this.transitionChunk_id);
            }
            if (this.specialZone) {
                _output.Write(8, this.specialZone);
            }
            // Plain inequality on a float. Any non-zero value, even a tiny one, is written.
            if (this.weighting != 0.0f) {
                _output.Write(9, this.weighting);
            }
            if (!string.IsNullOrEmpty(this.Fauna_id)) {
                _output.Write(10, this.Fauna_id);
            }
            // Compares the enum's raw value with 0. Only a non-zero underlying value is written,
            // and on read an absent key leaves the field at 0.
            if (this.enemyDifficulty != 0) {
                _output.Write(20, (uint)this.enemyDifficulty);
            }
            // Example: with enemyDifficultyFactor at 1.015f nothing is written, and a reader of
            // that output keeps the 1.015f initializer. With 1.02f, key 21 is written and read
            // back as 1.02f.
            if (this.enemyDifficultyFactor != 1.015f) {
                _output.Write(21, this.enemyDifficultyFactor);
            }
            if (this.enemyDifficultyFixed != 0.0f) {
                _output.Write(22, this.enemyDifficultyFixed);
            }
            if (this.speedDifficulty != 0) {
                _output.Write(30, (uint)this.speedDifficulty);
            }
            if (this.speedDifficultyIncreaseFactor != 0.04f) {
                _output.Write(31, this.speedDifficultyIncreaseFactor);
            }
            if (this.speedDifficultyFixed != 0.0f) {
                _output.Write(32, this.speedDifficultyFixed);
            }
            if (this.missionTag != 0) {
                _output.Write(33, (uint)this.missionTag);
            }
        }
    }
}
namespace pelvotro.pangolin.model {
    /// <summary>
    /// Records one active buff: its id, a start time, a duration and a remaining race count. Every
    /// field is written every time.
    /// </summary>
    public class ActiveBuffTO : valvivex.ProtoItem {
        public string PlayerBuffId = string.Empty;
        public long StartTsMs;
        public long DurationTicks;
        public long RemainingRacesCount;
        public ActiveBuffTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.PlayerBuffId = _input.ReadString(); break;
                // The three numeric fields use the Z variants of the long read and write calls.
                // The reader and writer must use the same variant for a key, or the decoded value
                // will not match.
                case 2: this.StartTsMs = _input.ReadLongZ(); break;
                case 3: this.DurationTicks = _input.ReadLongZ(); break;
                case 4: this.RemainingRacesCount = _input.ReadLongZ(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// No field is left out, so a zero start, duration or count is still written explicitly.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.PlayerBuffId);
            _output.WriteZ(2, this.StartTsMs);
            _output.WriteZ(3, this.DurationTicks);
            _output.WriteZ(4, this.RemainingRacesCount);
        }
    }
    /// <summary>
    /// App details for analytics. version and id are always written, and platform only when its raw
    /// value is non-zero.
    /// </summary>
    public class AnalyticsAppDataTO : __Pgr.ProtoItem {
        public string version = string.Empty;
        public string id = string.Empty;
        /// <summary>
        /// A raw value of 0 is not written, so a reader sees the field's zero value when the key is
        /// missing.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(Platform.NA)] public Platform platform;
        public AnalyticsAppDataTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.version = _input.ReadString(); break;
                case 2: this.id = _input.ReadString(); break;
                case 3: this.platform = (Platform)_input.ReadUint(); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.version);
            _output.Write(2, this.id);
            if (this.platform != 0) {
                _output.Write(3, (uint)this.platform);
            }
        }
    }
    /// <summary>
    /// Holds a single always-written string for the client part of analytics data.
    /// </summary>
    public class AnalyticsClientDataTO : __Pgr.ProtoItem {
        public string playerLocalId = string.Empty;
        public AnalyticsClientDataTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.playerLocalId = _input.ReadString(); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.playerLocalId);
        }
    }
    /// <summary>
    /// Groups the app, session and client analytics records. Each one is optional and stays null
    /// when its key is absent from the input.
    /// </summary>
    public class AnalyticsDataTO : __Pgr.ProtoItem {
        [System.ComponentModel.DefaultValueAttribute(null)] public AnalyticsAppDataTO app;
        [System.ComponentModel.DefaultValueAttribute(null)] public AnalyticsSessionDataTO session;
        [System.ComponentModel.DefaultValueAttribute(null)] public AnalyticsClientDataTO client;
        public AnalyticsDataTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                // Each key decodes a nested object of the named type through ReadObject and casts
                // it back.
                case 1: this.app = (AnalyticsAppDataTO)_input.ReadObject(typeof(AnalyticsAppDataTO)); break;
                case 2: this.session = (AnalyticsSessionDataTO)_input.ReadObject(typeof(AnalyticsSessionDataTO)); break;
                case 3: this.client = (AnalyticsClientDataTO)_input.ReadObject(typeof(AnalyticsClientDataTO)); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// Writes each nested record under its own key only when it is set, passing true to the
        /// nested-object Write overload. Null members produce no bytes at all.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (this.app != null) {
                _output.Write(1, this.app, true);
            }
            if (this.session != null) {
                _output.Write(2, this.session, true);
            }
            if (this.client != null) {
                _output.Write(3, this.client, true);
            }
        }
    }
    /// <summary>
    /// Session id and start time. Both are always written and use the plain long encoding, not the
    /// Z variant.
    /// </summary>
    public class AnalyticsSessionDataTO : __Pgr.ProtoItem {
        public string id = string.Empty;
        public long startTime;
        public AnalyticsSessionDataTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.id = _input.ReadString(); break;
                case 2: this.startTime = _input.ReadLong(); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.id);
            _output.Write(2, this.startTime);
        }
    }
    /// <summary>
    /// A consumed chest with its rewards and the time it was consumed. Fields 2 and 3 are the only
    /// keys read, and anything else is skipped.
    /// </summary>
    public class ConsumedChest : __Pgr.ProtoItem {
        public pelvotro.pangolin.config.Reward[] rewards = new pelvotro.pangolin.config.Reward[0];
        [System.ComponentModel.DefaultValueAttribute(0L)] public long consumeTimestamp;
        public ConsumedChest() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 2: this.consumeTimestamp = _input.ReadLongZ(); break;
                // Rewards are built through Reward.ReadAndCreate rather than the plain typed
                // ReadObjects used for other arrays. That factory decides which Reward instance
                // each entry becomes.
                case 3: this.rewards = (pelvotro.pangolin.config.Reward[])_input.ReadObjects(typeof(pelvotro.pangolin.config.Reward), pelvotro.pangolin.config.Reward.ReadAndCreate); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// The timestamp is written only when non-zero, using the Z encoding to match ReadLongZ.
        /// The rewards array is written whenever it is not null, including when it is empty.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (this.consumeTimestamp != 0) {
                _output.WriteZ(2, this.consumeTimestamp);
            }
            if (this.rewards != null) {
                _output.Write(3, this.rewards);
            }
        }
    }
    /// <summary>
    /// A subscription with its order, config id, start and expiry times and the chests consumed so
    /// far. Key 3 is not read here and would be skipped.
    /// </summary>
    public class CurrentSubscription : __Pgr.ProtoItem {
        public string orderId = string.Empty;
        public string subscriptionConfigId = string.Empty;
        public long subscriptionExpiryTimestamp;
        public ConsumedChest[] consumedChests = new ConsumedChest[0];
        public long subscriptionStartTimestamp;
        public CurrentSubscription() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.orderId = _input.ReadString(); break;
                case 2: this.subscriptionConfigId = _input.ReadString(); break;
                case 4: this.subscriptionExpiryTimestamp = _input.ReadLongZ(); break;
                // Chests are decoded with the plain typed ReadObjects, since ConsumedChest is read
                // directly and needs no factory.
                case 5: this.consumedChests = (ConsumedChest[])_input.ReadObjects(typeof(ConsumedChest)); break;
                case 6: this.subscriptionStartTimestamp = _input.ReadLongZ(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// The strings and both timestamps are always written, and the timestamps use the Z
        /// encoding to match ReadLongZ. The chest array is written only when it is not null.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.orderId);
            _output.Write(2, this.subscriptionConfigId);
            _output.WriteZ(4, this.subscriptionExpiryTimestamp);
            if (this.consumedChests != null) {
                _output.Write(5, this.consumedChests);
            }
            _output.WriteZ(6, this.subscriptionStartTimestamp);
        }
    }
    /// <summary>
    /// Adds a logo to the base alliance data using a polymorphic layout. Write first emits
    /// key-tagged id 101, then its own fields as one nested object under the reserved content key,
    /// then the base fields. ReadKey reverses this by routing content keys to its own switch.
    /// </summary>
    public class PangolinAllianceDataTO : pelvotro.alliances.model.CustomAllianceDataTO {
        /// <summary>
        /// Hides the base constant with the id written under the reserved polymorphic id key. The
        /// member data class below also uses 101, but under a different base.
        /// </summary>
        public new const int _PolymorphicId = 101;
        /// <summary>
        /// True only while this object's own fields are being read or written as the nested
        /// content. While false, ReadKey and Write handle the outer level.
        /// </summary>
        private bool _rwself;
        public string logo = string.Empty;
        public PangolinAllianceDataTO() {}
        public PangolinAllianceDataTO(__Pgr.ValvivexRoot root) : base(root) {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            // Inside the nested content, keys are this class's own field numbers. Key 1 here means
            // logo, not the base class's key 1.
            if (this._rwself) {
                switch (_key) {
                    case 1: this.logo = _input.ReadString(); break;
                default:
                    _input.Skip();
                    break;
                }
            } else if (_key == __Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicContent) {
                this._rwself = true;
                _input.ReadObject(this);
                // Clearing the flag after the nested read lets later outer keys go to base.ReadKey
                // again.
                this._rwself = false;
            } else {
                // Every other outer key belongs to the base class's fields.
                base.ReadKey (_key, _input);
            }
        }
        /// <summary>
        /// The outer call writes the id, then writes this object again as nested content with the
        /// flag set, so the re-entered Write takes the else branch and emits only logo. It then
        /// clears the flag and writes the base fields.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (!this._rwself) {
                _output.Write(__Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicId, _PolymorphicId);
                this._rwself = true;
                _output.Write(__Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicContent, this, true);
                this._rwself = false;
                // Base fields come after the content block. The reader routes them by key, so
                // their position does not matter to ReadKey.
                base.Write (_output);
            } else {
                // logo is always written inside the content block, even when empty.
                _output.Write(1, this.logo);
            }
        }
    }
    /// <summary>
    /// Adds level, highscore and avatar to the base alliance member data, using the same
    /// polymorphic layout and _rwself switching as PangolinAllianceDataTO.
    /// </summary>
    public class PangolinAllianceMemberDataTO : pelvotro.alliances.model.CustomAllianceMemberDataTO {
        public new const int _PolymorphicId = 101;
        private bool _rwself;
        public int level;
        [System.ComponentModel.DefaultValueAttribute("")] public string avatar = string.Empty;
        public long highscore;
        public PangolinAllianceMemberDataTO() {}
        public PangolinAllianceMemberDataTO(__Pgr.ValvivexRoot root) : base(root) {}
        /// <summary>
        /// Within the nested content, keys are 1 for level, 2 for highscore and 3 for avatar.
        /// Outside it, only the reserved content key is handled here and everything else goes to
        /// the base.
        /// </summary>
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            if (this._rwself) {
                switch (_key) {
                    case 1: this.level = _input.ReadInt(); break;
                    case 2: this.highscore = _input.ReadLong(); break;
                    case 3: this.avatar = _input.ReadString(); break;
                default:
                    _input.Skip();
                    break;
                }
            } else if (_key == __Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicContent) {
                this._rwself = true;
                _input.ReadObject(this);
                this._rwself = false;
            } else {
                base.ReadKey (_key, _input);
            }
        }
        /// <summary>
        /// The nested content always holds level and highscore, and holds avatar only when it is
        /// not empty. Base fields follow after the flag is cleared.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (!this._rwself) {
                _output.Write(__Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicId, _PolymorphicId);
                this._rwself = true;
                _output.Write(__Pgr.ValvivexConstants.ReservedFieldNumberPolymorphicContent, this, true);
                this._rwself = false;
                base.Write (_output);
            } else {
                _output.Write(1, this.level);
                _output.Write(2, this.highscore);
                if (!string.IsNullOrEmpty(this.avatar)) {
                    _output.Write(3, this.avatar);
                }
            }
        }
    }
    /// <summary>
    /// Drone profile with an id, a template name and a list of upgrades.
    /// </summary>
    public class DroneProfileTO : __Pgr.ValvivexItem {
        /// <summary>
        /// Written only when not null or empty, so a profile without an id reads back with the
        /// empty initializer.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute("")] public string id = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(null)] public string Template;
        public UpgradeItem[] Upgrades = new UpgradeItem[0];
        public DroneProfileTO() {}
        public DroneProfileTO(__Pgr.ValvivexRoot root) : base (root) {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.id = _input.ReadString(); break;
                case 2: this.Template = _input.ReadString(); break;
                // Upgrades are read with the plain typed ReadObjects, and a missing key leaves the
                // empty initial array.
                case 10: this.Upgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem)); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            if (!string.IsNullOrEmpty(this.id)) {
                _output.Write(1, this.id);
            }
            if (this.Template != string.Empty) {
                _output.Write(2, this.Template);
            }
            // The upgrade array is written whenever it is not null, including when it is empty.
            if (this.Upgrades != null) {
                _output.Write(10, this.Upgrades);
            }
        }
    }
    /// <summary>
    /// Tracks one player's event state: the active event, an optional active mission, the ids of
    /// completed missions and an event state enum.
    /// </summary>
    public class EventEntryTO : __Pgr.ProtoItem {
        [System.ComponentModel.DefaultValueAttribute("")] public string ActiveEvent = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(null)] public MissionEntryTO ActiveMission;
        public string[] CompletedMissions = new string[0];
        [System.ComponentModel.DefaultValueAttribute(EventStateType.Inactive)] public EventStateType EventState;
        public EventEntryTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.ActiveEvent = _input.ReadString(); break;
                // The active mission is decoded as a nested MissionEntryTO. When the key is absent
                // it stays null.
                case 2: this.ActiveMission = (MissionEntryTO)_input.ReadObject(typeof(MissionEntryTO)); break;
                case 3: this.CompletedMissions = _input.ReadStrings(); break;
                case 5: this.EventState = (EventStateType)_input.ReadUint(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// ActiveEvent and EventState are left out at their empty or zero values, and the mission
        /// is left out when null. CompletedMissions is always written, even when empty.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (!string.IsNullOrEmpty(this.ActiveEvent)) {
                _output.Write(1, this.ActiveEvent);
            }
            if (this.ActiveMission != null) {
                _output.Write(2, this.ActiveMission, true);
            }
            _output.Write(3, this.CompletedMissions);
            if (this.EventState != 0) {
                _output.Write(5, (uint)this.EventState);
            }
        }
    }
    /// <summary>
    /// One entry in a league room: Clide, Score and an optional nested player info.
    /// </summary>
    public class LeagueRoomEntryTO : __Pgr.ProtoItem {
        public string Clide = string.Empty;
        public long Score;
        [System.ComponentModel.DefaultValueAttribute(null)] public LeagueRoomPlayerInfoTO PlayerInfo;
        public LeagueRoomEntryTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.Clide = _input.ReadString(); break;
                // Score uses the plain long encoding, and Write always emits it, even at 0.
                case 2: this.Score = _input.ReadLong(); break;
                case 3: this.PlayerInfo = (LeagueRoomPlayerInfoTO)_input.ReadObject(typeof(LeagueRoomPlayerInfoTO)); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.Clide);
            _output.Write(2, this.Score);
            if (this.PlayerInfo != null) {
                _output.Write(3, this.PlayerInfo, true);
            }
        }
    }
    /// <summary>
    /// Display details for a league room player. Every field is left out at its default, so an
    /// all-default object writes no keys and reads back unchanged.
    /// </summary>
    public class LeagueRoomPlayerInfoTO : __Pgr.ProtoItem {
        [System.ComponentModel.DefaultValueAttribute("")] public string Name = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string ProfileImage = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(0)] public int Level;
        [System.ComponentModel.DefaultValueAttribute("")] public string SanitisedName = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(0)] public uint CarLevel;
        [System.ComponentModel.DefaultValueAttribute(0)] public uint PaintId;
        [System.ComponentModel.DefaultValueAttribute(0)] public uint BodyId;
        /// <summary>
        /// LiverySlot is typed in the config namespace and travels as an unsigned integer. Write
        /// leaves out its raw value of 0.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(pelvotro.pangolin.config.LiverySlot.None)] public pelvotro.pangolin.config.LiverySlot LiverySlot;
        public LeagueRoomPlayerInfoTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.Name = _input.ReadString(); break;
                case 2: this.ProfileImage = _input.ReadString(); break;
                case 3: this.Level = _input.ReadInt(); break;
                case 4: this.SanitisedName = _input.ReadString(); break;
                // The car, paint and body numbers are read as unsigned values, matching the uint
                // fields they fill.
                case 5: this.CarLevel = _input.ReadUint(); break;
                case 6: this.PaintId = _input.ReadUint(); break;
                case 7: this.BodyId = _input.ReadUint(); break;
                case 8: this.LiverySlot = (pelvotro.pangolin.config.LiverySlot)_input.ReadUint(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// Each field is written only when it differs from its initial value. Example: Name "A"
        /// with Level 0 writes only key 1, and a reader gets Level 0 from the initializer.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (!string.IsNullOrEmpty(this.Name)) {
                _output.Write(1, this.Name);
            }
            if (!string.IsNullOrEmpty(this.ProfileImage)) {
                _output.Write(2, this.ProfileImage);
            }
            if (this.Level != 0) {
                _output.Write(3, this.Level);
            }
            if (!string.IsNullOrEmpty(this.SanitisedName)) {
                _output.Write(4, this.SanitisedName);
            }
            if (this.CarLevel != 0) {
                _output.Write(5, this.CarLevel);
            }
            if (this.PaintId != 0) {
                _output.Write(6, this.PaintId);
            }
            if (this.BodyId != 0) {
                _output.Write(7, this.BodyId);
            }
            if (this.LiverySlot != 0) {
                _output.Write(8, (uint)this.LiverySlot);
            }
        }
    }
    /// <summary>
    /// A league room id and its entries. The id is always written, and the entries are written
    /// whenever the array is not null.
    /// </summary>
    public class LeagueRoomTO : __Pgr.ProtoItem {
        public string id = string.Empty;
        public LeagueRoomEntryTO[] Entries = new LeagueRoomEntryTO[0];
        public LeagueRoomTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.id = _input.ReadString(); break;
                // Entries are decoded as an array of nested LeagueRoomEntryTO objects. A missing
                // key leaves the empty initial array.
                case 2: this.Entries = (LeagueRoomEntryTO[])_input.ReadObjects(typeof(LeagueRoomEntryTO)); break;
            default:
                _input.Skip();
                break;
            }
        }
        public override void Write(__Pgr.ProtoOutput _output) {
            _output.Write(1, this.id);
            if (this.Entries != null) {
                _output.Write(2, this.Entries);
            }
        }
    }
    /// <summary>
    /// State of one mission: its name, several boolean flags, and Start and Current counters. Keys
    /// 2, 3 and 7 are not read here and are skipped.
    /// </summary>
    public class MissionEntryTO : __Pgr.ValvivexItem {
        [System.ComponentModel.DefaultValueAttribute(null)] public string Mission;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool Complete;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool Resolved;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool IsNew;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool Active;
        [System.ComponentModel.DefaultValueAttribute(0L)] public long Start;
        [System.ComponentModel.DefaultValueAttribute(0L)] public long Current;
        public MissionEntryTO() {}
        public MissionEntryTO(__Pgr.ValvivexRoot root) : base (root) {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                case 1: this.Mission = _input.ReadString(); break;
                case 4: this.Complete = _input.ReadBool(); break;
                case 5: this.Resolved = _input.ReadBool(); break;
                case 6: this.IsNew = _input.ReadBool(); break;
                case 8: this.Active = _input.ReadBool(); break;
                // Start and Current use the plain long encoding, matching the plain Write calls
                // below.
                case 9: this.Start = _input.ReadLong(); break;
                case 10: this.Current = _input.ReadLong(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// Each boolean is written only when true and each counter only when non-zero. When a key
        /// is missing, the reader keeps false or 0.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (this.Mission != string.Empty) {
                _output.Write(1, this.Mission);
            }
            if (this.Complete) {
                _output.Write(4, this.Complete);
            }
            if (this.Resolved) {
                _output.Write(5, this.Resolved);
            }
            if (this.IsNew) {
                _output.Write(6, this.IsNew);
            }
            if (this.Active) {
                _output.Write(8, this.Active);
            }
            if (this.Start != 0) {
                _output.Write(9, this.Start);
            }
            if (this.Current != 0) {
                _output.Write(10, this.Current);
            }
        }
    }
    /// <summary>
    /// Full player backup: the profile, league room, unclaimed rewards, device and version strings,
    /// timestamps, and account flags and score.
    /// </summary>
    public class PlayerBackupTO : __Pgr.ProtoItem {
        public pelvotro.pangolin.config.Reward[] unclaimedRewards = new pelvotro.pangolin.config.Reward[0];
        public string lastDevicePlayedCinta = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string lastClientVersion = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string language = string.Empty;
        [System.ComponentModel.DefaultValueAttribute("")] public string clide = string.Empty;
        [System.ComponentModel.DefaultValueAttribute(null)] public UserProfileTO userProfile;
        [System.ComponentModel.DefaultValueAttribute(null)] public LeagueRoomTO leagueRoom;
        public long serverRegistrationTs;
        public long lastLoginTs;
        public long lastOnlineTs;
        [System.ComponentModel.DefaultValueAttribute(0L)] public long lastBackupTs;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool isDebug;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool isHacker;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool isBanned;
        [System.ComponentModel.DefaultValueAttribute(0L)] public long hackScore;
        [System.ComponentModel.DefaultValueAttribute(false)] public bool isIAPBlocked;
        public PlayerBackupTO() {}
        protected override void ReadKey(int _key, __Pgr.ProtoInput _input) {
            switch (_key) {
                // Keys are handled in the order they arrive, whatever order the fields are
                // declared in. The switch only maps each number to its field.
                case 1: this.userProfile = (UserProfileTO)_input.ReadObject(typeof(UserProfileTO)); break;
                case 2: this.leagueRoom = (LeagueRoomTO)_input.ReadObject(typeof(LeagueRoomTO)); break;
                // Unclaimed rewards go through Reward.ReadAndCreate, the same factory
                // ConsumedChest uses for its rewards.
                case 3: this.unclaimedRewards = (pelvotro.pangolin.config.Reward[])_input.ReadObjects(typeof(pelvotro.pangolin.config.Reward), pelvotro.pangolin.config.Reward.ReadAndCreate); break;
                case 4: this.lastDevicePlayedCinta = _input.ReadString(); break;
                case 5: this.lastClientVersion = _input.ReadString(); break;
                case 6: this.serverRegistrationTs = _input.ReadLong(); break;
                case 7: this.lastLoginTs = _input.ReadLong(); break;
                case 8: this.lastOnlineTs = _input.ReadLong(); break;
                case 9: this.lastBackupTs = _input.ReadLong(); break;
                case 10: this.language = _input.ReadString(); break;
                case 11: this.clide = _input.ReadString(); break;
                case 12: this.isDebug = _input.ReadBool(); break;
                case 13: this.isHacker = _input.ReadBool(); break;
                case 14: this.isBanned = _input.ReadBool(); break;
                case 15: this.hackScore = _input.ReadLong(); break;
                case 16: this.isIAPBlocked = _input.ReadBool(); break;
            default:
                _input.Skip();
                break;
            }
        }
        /// <summary>
        /// Writes in key order 1 to 16. The nested objects are written only when set, and the
        /// rewards whenever the array is not null. lastDevicePlayedCinta and the three timestamps
        /// in keys 6 to 8 are always written, and the remaining fields only when they differ from
        /// their defaults.
        /// </summary>
        public override void Write(__Pgr.ProtoOutput _output) {
            if (this.userProfile != null) {
                _output.Write(1, this.userProfile, true);
            }
            if (this.leagueRoom != null) {
                _output.Write(2, this.leagueRoom, true);
            }
            if (this.unclaimedRewards != null) {
                _output.Write(3, this.unclaimedRewards);
            }
            _output.Write(4, this.lastDevicePlayedCinta);
            if (!string.IsNullOrEmpty(this.lastClientVersion)) {
                _output.Write(5, this.lastClientVersion);
            }
            // These three timestamps are written even when 0, unlike lastBackupTs below, which is
            // written only when non-zero.
            _output.Write(6, this.serverRegistrationTs);
            _output.Write(7, this.lastLoginTs);
            _output.Write(8, this.lastOnlineTs);
            if (this.lastBackupTs != 0) {
                _output.Write(9, this.lastBackupTs);
            }
            if (!string.IsNullOrEmpty(this.language)) {
                _output.Write(10, this.language);
            }
            if (!string.IsNullOrEmpty(this.clide)) {
                _output.Write(11, this.clide);
            }
            // Each flag is written only when true, so a reader of the output sees false for any
            // flag that was false.
            if (this.isDebug) {
                _output.Write(12, this.isDebug);
            }
            if (this.isHacker) {
                _output.Write(13, this.isHacker);
            }
            if (this.isBanned) {
                _output.Write(14, this.isBanned);
            }
            if (this.hackScore != 0) {
                _output.Write(15, this.hackScore);
            }
            if (this.isIAPBlocked) {
                _output.Write(16, this.isIAPBlocked);
            }
        }
    }
}
