/*
 * Maps a logo id to a sprite name, both stored as strings under keys 1 and 2.
 */
namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class CrewLogoConfig : ValvivexItem
    {
        [DefaultValue("")]
        public string id = string.Empty;
        [DefaultValue("")]
        public string sprite = string.Empty;
        // Empty protobuf constructor
        public CrewLogoConfig() { }

        // Unity constructor
        public CrewLogoConfig(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                case 1: id = _input.ReadString(); break;
                case 2: sprite = _input.ReadString(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // The id is written only when non-empty, unlike ChestTemplate, which writes its id on
            // every call; a missing key 1 leaves id at string.Empty on read.
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }
            // A null sprite is treated like an empty one and omitted.
            if (!string.IsNullOrEmpty(sprite))
            {
                _output.Write(2, sprite);
            }
        }
    }
}
