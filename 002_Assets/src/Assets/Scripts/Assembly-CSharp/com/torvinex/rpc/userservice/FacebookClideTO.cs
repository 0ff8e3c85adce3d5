/*
 * Pairs a Facebook id with a clide string as a two-field protocol item, with key 1 for the
 * Facebook id and key 2 for the clide.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    public class FacebookClideTO : ProtoItem
    {
        [DefaultValue("")]
        public string facebookId = string.Empty;
        [DefaultValue("")]
        public string clide = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.facebookId = _input.ReadString();
                    break;

                case 2:
                    this.clide = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Each string is written only when non-empty, so a null or empty value reads back as the
        /// empty-string initializer; unknown keys are skipped on read.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(this.facebookId))
            {
                _output.Write(1, this.facebookId);
            }
            if (!string.IsNullOrEmpty(this.clide))
            {
                _output.Write(2, this.clide);
            }
        }
    }
}
