/*
 * Writes and reads a login request as three keyed fields: key 1 for loginBy, key 2 for the cinta
 * and key 3 for the username.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    /// <summary>Logs in with what the device holds: its cinta, or a username; a device without either gets a new identity.</summary>
    public class ReqAllInOneLogin : ProtoItem
    {
        [DefaultValue(LoginBy.UNKNOWN)]
        public LoginBy loginBy = LoginBy.UNKNOWN;
        [DefaultValue("")]
        public string cinta = string.Empty;
        [DefaultValue("")]
        public string username = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    // The number is cast to LoginBy without a check, so a value the enum lacks
                    // arrives as that raw number.
                    this.loginBy = (LoginBy) _input.ReadUint();
                    break;

                case 2:
                    this.cinta = _input.ReadString();
                    break;

                case 3:
                    this.username = _input.ReadString();
                    break;

                default:
                    // Keys other than 1 to 3 are skipped so that parsing can go on past them.
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // loginBy is always written, even when it is UNKNOWN. The strings are left out when
            // null or empty, and a reader's field defaults turn them back into empty strings.
            _output.Write(1, (uint) this.loginBy);
            if (!string.IsNullOrEmpty(this.cinta))
            {
                _output.Write(2, this.cinta);
            }
            if (!string.IsNullOrEmpty(this.username))
            {
                _output.Write(3, this.username);
            }
        }
    }
}
