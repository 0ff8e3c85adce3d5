/*
 * Pairs an id with a prefab name and moves both through a keyed stream. id is always written under
 * key 1, and prefab under key 2 only when it is not null or empty, so a missing prefab reads back
 * as the empty initializer.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LoadingScreenTemplate : ValvivexItem {
        public string id = string.Empty;
        [DefaultValue("")]
        public string prefab = string.Empty;
        public LoadingScreenTemplate() {}
        public LoadingScreenTemplate(ValvivexRoot root) : base(root) {}
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    this.prefab = _input.ReadString();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            _output.Write(1, this.id);
            if (!String.IsNullOrEmpty(this.prefab)) {
                _output.Write(2, this.prefab);
            }
        }
    }
}
