/*
 * Writes and reads the login reply as three keyed fields: key 1 for the ticket, key 2 for the
 * cinta and key 3 for the expiry time.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    /// <summary>The identity a login was given: its ticket for later requests and the device's cinta (the clide is BaseResp.clide).</summary>
    public class RespAllInOneLogin : ProtoItem
    {
        /// <summary>
        /// This field has no DefaultValue, in line with Write, which always writes key 1 even when
        /// the ticket is empty.
        /// </summary>
        public string authenticationTicket = string.Empty;
        [DefaultValue("")]
        public string cinta = string.Empty;
        [DefaultValue(0L)]
        public long expiryTime;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.authenticationTicket = _input.ReadString();
                    break;

                case 2:
                    this.cinta = _input.ReadString();
                    break;

                case 3:
                    this.expiryTime = _input.ReadLong();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.authenticationTicket);
            if (!string.IsNullOrEmpty(this.cinta))
            {
                _output.Write(2, this.cinta);
            }
            // An expiry of 0 is left out, and a reader keeps the field's default of 0, so 0 comes
            // back unchanged. The cinta is likewise omitted when empty and read back as empty.
            if (this.expiryTime != 0L)
            {
                _output.Write(3, this.expiryTime);
            }
        }
    }
}
