/*
 * One road chunk template: an id, a prefab name, a length, a weighting and a position. The fields
 * use keys 1 and 3 to 6. Key 2 has no case in ReadKey, so it is skipped like any unhandled key.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class RoadChunkTemplate : ValvivexItem
    {
        /// <summary>
        /// This field has no DefaultValue and Write emits it even when it is empty, so every record
        /// carries key 1.
        /// </summary>
        public string id = string.Empty;
        [DefaultValue("")]
        public string prefab = string.Empty;
        [DefaultValue(0)]
        public int length = 0;
        [DefaultValue(0f)]
        public float weighting = 0.0f;
        [DefaultValue(0)]
        public int position = 0;
        public RoadChunkTemplate()
          :
          base()
        {
        }

        public RoadChunkTemplate(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id = _input.ReadString();
                    break;
                case 3:
                    this.prefab = _input.ReadString();
                    break;
                case 4:
                    this.length = _input.ReadInt();
                    break;
                case 5:
                    // ReadFloat matches the float Write overload used for key 5.
                    this.weighting = _input.ReadFloat();
                    break;
                case 6:
                    this.position = _input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            _output.Write(1U, this.id);
            if (!string.IsNullOrEmpty(this.prefab))
                _output.Write(3U, this.prefab);
            if (this.length != 0)
                _output.Write(4U, this.length);
            // The comparison with 0 is exact. Any nonzero weighting, however small, is written,
            // and 0 is left to the reader's initializer.
            if (this.weighting != 0.0f)
                _output.Write(5U, this.weighting);
            if (this.position != 0)
                _output.Write(6U, this.position);
        }
    }
}
