/*
 * Holds a bot's name and picture string, each under its own key.
 */
namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class BotTemplate : ValvivexItem
    {
        [DefaultValue("")]
        public string name = string.Empty;
        [DefaultValue("")]
        public string picture = string.Empty;
        // Empty protobuf constructor
        public BotTemplate() { }

        // Unity constructor
        public BotTemplate(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                // Keys other than 1 and 2 are passed to Skip, so extra fields in the stream leave
                // name and picture unchanged.
                case 1: name = _input.ReadString(); break;
                case 2: picture = _input.ReadString(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Null and empty strings are both left out, so a null name is read back as the
            // string.Empty initializer.
            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(1, name);
            }
            if (!string.IsNullOrEmpty(picture))
            {
                _output.Write(2, picture);
            }
        }
    }
}
