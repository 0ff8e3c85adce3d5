/*
 * Groups LootItem entries under an id with a quantity, and serializes them to and from a keyed
 * stream with keys 1 to 3.
 */
using valvivex;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LootTableTemplate : ValvivexItem {
        [DefaultValue(0)]
        public int quantity = 0;
        /// <summary>
        /// Has no DefaultValue attribute; Write emits it under key 1 even when empty.
        /// </summary>
        public string id = string.Empty;
        public LootItem[] lootItems = new LootItem[0];
        public LootTableTemplate() {}
        public LootTableTemplate(ValvivexRoot root) : base(root) {}
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    this.quantity = _input.ReadInt();
                    break;
                case 3:
                    this.lootItems = (LootItem[])_input.ReadObjects(typeof(LootItem));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            _output.Write(1, this.id);
            if (this.quantity != 0) {
                _output.Write(2, this.quantity);
            }
            // A null list is omitted, so a later read leaves lootItems at its empty initializer.
            if (this.lootItems != null) {
                _output.Write(3, this.lootItems);
            }
        }
    }
}
