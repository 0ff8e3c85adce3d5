/*
 * Holds an id and a list of LoadingScreenTemplate entries and serializes them under keys 1 and 2.
 * id is written every time, while the list is written unless it is null.
 */
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class LoadingScreenConfig : ValvivexItem {
        public string id = string.Empty;
        public LoadingScreenTemplate[] LoadingScreens = new LoadingScreenTemplate[0];
        public LoadingScreenConfig() {}
        public LoadingScreenConfig(ValvivexRoot root) : base(root) {}
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    // Replaces the whole list rather than appending to it, so a repeated key 2
                    // keeps only the last list read.
                    this.LoadingScreens = (LoadingScreenTemplate[])_input.ReadObjects(typeof(LoadingScreenTemplate));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            _output.Write(1, this.id);
            if (this.LoadingScreens != null) {
                _output.Write(2, this.LoadingScreens);
            }
        }
    }
}
