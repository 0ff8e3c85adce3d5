/*
 * Holds two per-level lists, armorLevels as integers and buffLevels as ids of BuffTemplate
 * objects, along with the UpgradeType assigned to each list, and moves them through a keyed
 * stream. The buffLevels property resolves the stored ids into templates through the GameConfig
 * database the first time it is read and keeps the result.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LevelSystem : ValvivexItem {
        private BuffTemplate[] _buffLevels;
        public int[] armorLevels = new int[0];
        public String[] buffLevels_id = new String[0];
        /// <summary>
        /// The defaults are Buff and Armor rather than the enum's zero value. Write compares
        /// against these same values, so only a different UpgradeType is written.
        /// </summary>
        [DefaultValue(UpgradeType.Buff)]
        public UpgradeType buffUpgrade = UpgradeType.Buff;
        [DefaultValue(UpgradeType.Armor)]
        public UpgradeType armorUpgrade = UpgradeType.Armor;
        public LevelSystem() {}
        public LevelSystem(ValvivexRoot root) : base(root) {}
        [JsonIgnore]
        public BuffTemplate[] buffLevels {
            get {
                // Only a null cache triggers the lookup. Assigning buffLevels_id directly, or
                // through ReadKey for key 2, does not refresh it later.
                if (this._buffLevels == null) {
                    this._buffLevels = this.GetDb<GameConfig>().GetBuffDatabaseList(this.buffLevels_id);
                }
                return this._buffLevels;
            }
            set {
                this.buffLevels_id = this._GetListIds<BuffTemplate>(value, (o => o.id));
                this._buffLevels = value;
            }
        }
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.armorLevels = _input.ReadInts();
                    break;
                case 2:
                    this.buffLevels_id = _input.ReadStrings();
                    break;
                case 3:
                    // Both upgrade keys are read as unsigned integers and cast to the enum,
                    // matching the UInt32 casts in Write.
                    this.buffUpgrade = (UpgradeType)_input.ReadUint();
                    break;
                case 4:
                    this.armorUpgrade = (UpgradeType)_input.ReadUint();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            // Both arrays are written with no null or empty check.
            _output.Write(1, this.armorLevels);
            _output.Write(2, this.buffLevels_id);
            if (this.buffUpgrade != UpgradeType.Buff) {
                _output.Write(3, (UInt32)this.buffUpgrade);
            }
            if (this.armorUpgrade != UpgradeType.Armor) {
                _output.Write(4, (UInt32)this.armorUpgrade);
            }
        }
    }
}
