/*
 * Holds one configured local notification (an event type, an offset, an absolute schedule time and
 * a list of payloads) and converts it to and from a keyed binary stream. ReadKey assigns the
 * matching field for each key it is given. Write emits a field under the same key only when it
 * differs from its initializer value, so reading that output back leaves the omitted fields at
 * their defaults. The requirement reference is stored as requirement_id and turned into a
 * Requirement object on demand through the GameConfig database.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LocalNotificationConfig : ValvivexItem {
        [DefaultValue(LocalNotificationType.Unknown)]
        public LocalNotificationType eventType = default(LocalNotificationType);
        [DefaultValue(0)]
        public int offset = 0;
        [DefaultValue(0L)]
        public long scheduleTimeMsecs = 0L;
        private Requirement _requirement;
        [DefaultValue("")]
        public string id = string.Empty;
        public LocalNotificationPayload[] payloads = new LocalNotificationPayload[0];
        [DefaultValue("")]
        public string requirement_id = string.Empty;
        public LocalNotificationConfig() {}
        public LocalNotificationConfig(ValvivexRoot root) : base(root) {}
        /// <summary>
        /// Exposes scheduleTimeMsecs as a DateTime counted from ValvivexConstants.Epoch. For
        /// example, 90000 stored milliseconds read back as Epoch plus 90 seconds. The setter casts
        /// the millisecond difference to long, which drops any fraction, so 1.9 ms is stored as 1.
        /// </summary>
        public DateTime scheduleTime {
            get { 
                var epoch = ValvivexConstants.Epoch;
                return epoch.AddMilliseconds(this.scheduleTimeMsecs);
            }
            set {
                this.scheduleTimeMsecs = (long)(value - ValvivexConstants.Epoch).TotalMilliseconds;
            }
        }
        [JsonIgnore]
        public Requirement requirement {
            get {
                // Looks the Requirement up again only when _IsPropertyDirty reports that the
                // cached object and requirement_id disagree; otherwise the cached instance is
                // returned as is.
                if (this._IsPropertyDirty(this._requirement, this.requirement_id)) {
                    this._requirement = this.GetDb<GameConfig>().GetRequirementDatabaseById(this.requirement_id);
                }
                return this._requirement;
            }
            set {
                // Keeps the id and the cached object in step. Assigning null stores an empty id,
                // which Write then omits under key 6.
                this.requirement_id = value != null ? value.id : String.Empty;
                this._requirement = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    // Key 2 is read as an unsigned integer and cast to the enum, matching the
                    // UInt32 cast in Write.
                    this.eventType = (LocalNotificationType)_input.ReadUint();
                    break;
                case 3:
                    // The offset uses the Z read call here and WriteZ in Write, so a change to one
                    // side needs the same change on the other.
                    this.offset = _input.ReadIntZ();
                    break;
                case 4:
                    this.payloads = (LocalNotificationPayload[])_input.ReadObjects(typeof(LocalNotificationPayload));
                    break;
                case 5:
                    this.scheduleTimeMsecs = _input.ReadLong();
                    break;
                case 6:
                    this.requirement_id = _input.ReadString();
                    break;
                default:
                    // A key with no case here is handed to Skip instead of being assigned, so
                    // streams carrying extra keys still load the known fields.
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            if (!String.IsNullOrEmpty(this.id)) {
                _output.Write(1, this.id);
            }
            if (this.eventType != default(LocalNotificationType)) {
                _output.Write(2, (UInt32)this.eventType);
            }
            if (this.offset != 0) {
                _output.WriteZ(3, this.offset);
            }
            // A null payload array is left out entirely, while an empty array is still handed to
            // the output.
            if (this.payloads != null) {
                _output.Write(4, this.payloads);
            }
            if (this.scheduleTimeMsecs != 0L) {
                _output.Write(5, this.scheduleTimeMsecs);
            }
            if (!String.IsNullOrEmpty(this.requirement_id)) {
                _output.Write(6, this.requirement_id);
            }
        }
    }
}
