/*
 * Holds the content of one local notification payload: translated iOS body, Android headline and
 * Android body, plus icon, colour, sound, big icon, a list of actions and an optional requirement.
 * It serializes these under keys 1 to 10, with key 5 unused. Three references point at Translation
 * objects in the LangConfig database and one at a Requirement in the GameConfig database. Each is
 * stored as an id string, resolved when its property is read and cached in a private field. Write
 * emits each string only when not null or empty and the actions list only when not null.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LocalNotificationPayload : ValvivexItem {
        /// <summary>
        /// These four private fields cache the resolved objects; each is paired with the id field
        /// of the same base name below.
        /// </summary>
        private pelvotro.sharedlang.Translation _iosBody;
        private pelvotro.sharedlang.Translation _androidHeadline;
        private pelvotro.sharedlang.Translation _androidBody;
        private Requirement _requirement;
        [DefaultValue("")]
        public string iosBody_id = string.Empty;
        [DefaultValue("")]
        public string icon = string.Empty;
        [DefaultValue("")]
        public string androidHeadline_id = string.Empty;
        [DefaultValue("")]
        public string androidBody_id = string.Empty;
        [DefaultValue("")]
        public string backgroundColour = string.Empty;
        public LocalNotificationAction[] actions = new LocalNotificationAction[0];
        [DefaultValue("")]
        public string sound = string.Empty;
        [DefaultValue("")]
        public string bigIcon = string.Empty;
        [DefaultValue("")]
        public string requirement_id = string.Empty;
        public LocalNotificationPayload() {}
        public LocalNotificationPayload(ValvivexRoot root) : base(root) {}
        /// <summary>
        /// iosBody, androidHeadline and androidBody follow one pattern. The getter looks the id up
        /// only when _IsPropertyDirty reports the cache out of step, and the setter writes the id
        /// and the cache together.
        /// </summary>
        [JsonIgnore]
        public pelvotro.sharedlang.Translation iosBody {
            get {
                if (this._IsPropertyDirty(this._iosBody, this.iosBody_id)) {
                    this._iosBody = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.iosBody_id);
                }
                return this._iosBody;
            }
            set {
                // Null clears iosBody_id to empty, so key 1 is then dropped from the output.
                this.iosBody_id = value != null ? value.id : String.Empty;
                this._iosBody = value;
            }
        }
        [JsonIgnore]
        public pelvotro.sharedlang.Translation androidHeadline {
            get {
                if (this._IsPropertyDirty(this._androidHeadline, this.androidHeadline_id)) {
                    this._androidHeadline = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.androidHeadline_id);
                }
                return this._androidHeadline;
            }
            set {
                // Same as iosBody: null clears androidHeadline_id, so key 3 is omitted on write.
                this.androidHeadline_id = value != null ? value.id : String.Empty;
                this._androidHeadline = value;
            }
        }
        [JsonIgnore]
        public pelvotro.sharedlang.Translation androidBody {
            get {
                if (this._IsPropertyDirty(this._androidBody, this.androidBody_id)) {
                    this._androidBody = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.androidBody_id);
                }
                return this._androidBody;
            }
            set {
                // Null clears androidBody_id, so key 4 is omitted on write.
                this.androidBody_id = value != null ? value.id : String.Empty;
                this._androidBody = value;
            }
        }
        [JsonIgnore]
        public Requirement requirement {
            get {
                if (this._IsPropertyDirty(this._requirement, this.requirement_id)) {
                    // Resolved through GameConfig rather than LangConfig, using the same
                    // GetRequirementDatabaseById lookup as LocalNotificationConfig.requirement.
                    this._requirement = this.GetDb<GameConfig>().GetRequirementDatabaseById(this.requirement_id);
                }
                return this._requirement;
            }
            set {
                this.requirement_id = value != null ? value.id : String.Empty;
                this._requirement = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.iosBody_id = _input.ReadString();
                    break;
                case 2:
                    this.icon = _input.ReadString();
                    break;
                case 3:
                    this.androidHeadline_id = _input.ReadString();
                    break;
                case 4:
                    this.androidBody_id = _input.ReadString();
                    break;
                // Key 5 has no case here or in Write, so a stream that carries it goes to Skip.
                case 6:
                    this.backgroundColour = _input.ReadString();
                    break;
                case 7:
                    // A repeated key 7 replaces the actions array rather than adding to it.
                    this.actions = (LocalNotificationAction[])_input.ReadObjects(typeof(LocalNotificationAction));
                    break;
                case 8:
                    this.sound = _input.ReadString();
                    break;
                case 9:
                    this.bigIcon = _input.ReadString();
                    break;
                case 10:
                    this.requirement_id = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            if (!String.IsNullOrEmpty(this.iosBody_id)) {
                _output.Write(1, this.iosBody_id);
            }
            if (!String.IsNullOrEmpty(this.icon)) {
                _output.Write(2, this.icon);
            }
            if (!String.IsNullOrEmpty(this.androidHeadline_id)) {
                _output.Write(3, this.androidHeadline_id);
            }
            if (!String.IsNullOrEmpty(this.androidBody_id)) {
                _output.Write(4, this.androidBody_id);
            }
            if (!String.IsNullOrEmpty(this.backgroundColour)) {
                _output.Write(6, this.backgroundColour);
            }
            // A null actions array is omitted; an empty one is still passed to the output.
            if (this.actions != null) {
                _output.Write(7, this.actions);
            }
            if (!String.IsNullOrEmpty(this.sound)) {
                _output.Write(8, this.sound);
            }
            if (!String.IsNullOrEmpty(this.bigIcon)) {
                _output.Write(9, this.bigIcon);
            }
            // Key 10 is written last, so the keys appear in ascending order, with 5 absent.
            if (!String.IsNullOrEmpty(this.requirement_id)) {
                _output.Write(10, this.requirement_id);
            }
        }
    }
}
