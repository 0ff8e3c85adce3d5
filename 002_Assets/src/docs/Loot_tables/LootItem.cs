/*
 * Describes one entry of a loot table: an integer weighting, a percentage weighting, an optional
 * spawn restriction and the pickup it yields. It is read from and written to a keyed stream. The
 * pickup is stored as pickup_id and resolved into a PickupTemplate through the GameConfig database
 * when the pickup property is read.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LootItem : ValvivexItem {
        [DefaultValue(0)]
        public int weighting = 0;
        private PickupTemplate _pickup;
        [DefaultValue((object)null)]
        public SpawnRestriction spawnRestriction = null;
        [DefaultValue(0f)]
        public float weightingPercent = 0;
        [DefaultValue("")]
        public string pickup_id = string.Empty;
        public LootItem() {}
        public LootItem(ValvivexRoot root) : base(root) {}
        [JsonIgnore]
        public PickupTemplate pickup {
            get {
                // Refetches only when _IsPropertyDirty reports the cached pickup out of step with
                // pickup_id. The setter keeps both in step and maps null to an empty id.
                if (this._IsPropertyDirty(this._pickup, this.pickup_id)) {
                    this._pickup = this.GetDb<GameConfig>().GetPickupDatabaseById(this.pickup_id);
                }
                return this._pickup;
            }
            set {
                this.pickup_id = value != null ? value.id : String.Empty;
                this._pickup = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                // Keys start at 2 here. Key 1 has no case and falls through to Skip, as does any
                // key above 5.
                case 2:
                    this.weighting = _input.ReadInt();
                    break;
                case 3:
                    this.pickup_id = _input.ReadString();
                    break;
                case 4:
                    this.spawnRestriction = (SpawnRestriction)_input.ReadObject(typeof(SpawnRestriction));
                    break;
                case 5:
                    this.weightingPercent = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            if (this.weighting != 0) {
                _output.Write(2, this.weighting);
            }
            if (!String.IsNullOrEmpty(this.pickup_id)) {
                _output.Write(3, this.pickup_id);
            }
            // spawnRestriction defaults to null, so an item without one writes nothing for key 4
            // and reads back as null.
            if (this.spawnRestriction != null) {
                _output.Write(4, this.spawnRestriction, true);
            }
            // Zero for either weighting is left out of the output and restored by the field
            // initializer on read.
            if (this.weightingPercent != 0f) {
                _output.Write(5, this.weightingPercent);
            }
        }
    }
}
