/*
 * Carries a Google Play id under key 1 and a verification string under key 2 as a protocol item.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    public class GooglePlayVerification : ProtoItem
    {
        [DefaultValue("")]
        public string googleId = string.Empty;
        [DefaultValue("")]
        public string verification = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.googleId = _input.ReadString();
                    break;

                case 2:
                    this.verification = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Both fields are written only when non-empty. On read, keys other than 1 and 2 are
        /// skipped, so absent fields keep their empty-string initializers.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(this.googleId))
            {
                _output.Write(1, this.googleId);
            }
            if (!string.IsNullOrEmpty(this.verification))
            {
                _output.Write(2, this.verification);
            }
        }
    }
}
