/*
 * Describes one action attached to a local notification: an identifier, a title, an icon and a
 * foreground flag, serialized under keys 1 to 4. The title is stored as title_id and resolved into
 * a Translation through the LangConfig database from pelvotro.sharedlang when the title property
 * is read. The result is cached in _title.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LocalNotificationAction : ValvivexItem {
        private pelvotro.sharedlang.Translation _title;
        [DefaultValue(false)]
        public bool foreground = false;
        [DefaultValue("")]
        public string identifier = string.Empty;
        [DefaultValue("")]
        public string title_id = string.Empty;
        [DefaultValue("")]
        public string icon = string.Empty;
        public LocalNotificationAction() {}
        public LocalNotificationAction(ValvivexRoot root) : base(root) {}
        [JsonIgnore]
        public pelvotro.sharedlang.Translation title {
            get {
                // Asks LangConfig again only when _IsPropertyDirty reports the cached translation
                // out of step with title_id.
                if (this._IsPropertyDirty(this._title, this.title_id)) {
                    this._title = this.GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(this.title_id);
                }
                return this._title;
            }
            set {
                // A null title clears title_id, which Write then leaves out.
                this.title_id = value != null ? value.id : String.Empty;
                this._title = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.identifier = _input.ReadString();
                    break;
                case 2:
                    this.title_id = _input.ReadString();
                    break;
                case 3:
                    this.icon = _input.ReadString();
                    break;
                case 4:
                    this.foreground = _input.ReadBool();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            if (!String.IsNullOrEmpty(this.identifier)) {
                _output.Write(1, this.identifier);
            }
            if (!String.IsNullOrEmpty(this.title_id)) {
                _output.Write(2, this.title_id);
            }
            if (!String.IsNullOrEmpty(this.icon)) {
                _output.Write(3, this.icon);
            }
            // Only true is written. False matches the default and reads back through the
            // initializer.
            if (this.foreground) {
                _output.Write(4, this.foreground);
            }
        }
    }
}
