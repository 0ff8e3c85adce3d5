/*
 * Defines one mission rank with an id, name, description, star count and rewards, and converts it
 * to and from a keyed stream. Write sends id every time and the other fields only when they hold a
 * non-default value. ReadKey restores each key into its field and skips any key outside 1 to 5.
 */
using valvivex;
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
    public class MissionRankTemplate : ValvivexItem {
        [DefaultValue(0)]
        public int starCount = 0;
        /// <summary>
        /// The only field written unconditionally; an empty id is still emitted.
        /// </summary>
        public string id = string.Empty;
        [DefaultValue("")]
        public string name = string.Empty;
        [DefaultValue("")]
        public string desc = string.Empty;
        public Resource[] Rewards = new Resource[0];
        public MissionRankTemplate() {}
        public MissionRankTemplate(ValvivexRoot root) : base(root) {}
        /// <summary>
        /// Each case overwrites its field, so a key that appears twice in the stream keeps the last
        /// value read.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input) {
            switch (_key) {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 2:
                    this.name = _input.ReadString();
                    break;
                case 3:
                    this.desc = _input.ReadString();
                    break;
                case 4:
                    this.starCount = _input.ReadInt();
                    break;
                case 5:
                    this.Rewards = (Resource[])_input.ReadObjects(typeof(Resource));
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }
        public override void Write(ProtoOutput _output) {
            _output.Write(1, this.id);
            if (!String.IsNullOrEmpty(this.name)) {
                _output.Write(2, this.name);
            }
            if (!String.IsNullOrEmpty(this.desc)) {
                _output.Write(3, this.desc);
            }
            if (this.starCount != 0) {
                _output.Write(4, this.starCount);
            }
            // Rewards is skipped only when null; an empty array is still passed to the output.
            if (this.Rewards != null) {
                _output.Write(5, this.Rewards);
            }
        }
    }
}
