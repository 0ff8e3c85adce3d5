/*
 * Stores an integer Min and Max pair and moves it through a keyed stream using keys 1 and 2 in
 * both directions. Each bound is written only when it is nonzero, so a pair of zeros produces no
 * keys at all and reads back as zeros from the initializers.
 */
using valvivex;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class MinMax : ValvivexItem {
        [DefaultValue(0)]
        public int Min = 0;
        [DefaultValue(0)]
        public int Max = 0;
        public MinMax() {}
        public MinMax(ValvivexRoot root) : base(root) {}
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.Min = _input.ReadInt();
                    break;
                case 2:
                    this.Max = _input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            if (this.Min != 0) {
                _output.Write(1, this.Min);
            }
            if (this.Max != 0) {
                _output.Write(2, this.Max);
            }
        }
    }
}
