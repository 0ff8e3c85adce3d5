/*
 * Holds the values of a Game Center identity check as a protocol item keyed 1 to 6: player id,
 * bundle id, public key URL, timestamp, signature and salt. ReadKey places each key into its field
 * and skips all other keys. Write emits the fields in key order rather than in field declaration
 * order.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    public class GameCenterVerification : ProtoItem
    {
        /// <summary>
        /// timestamp is declared first but travels under key 4, and a value of 0 is not written.
        /// </summary>
        [DefaultValue(0L)]
        public long timestamp;
        [DefaultValue("")]
        public string playerId = string.Empty;
        [DefaultValue("")]
        public string bundleId = string.Empty;
        [DefaultValue("")]
        public string publicKeyUrl = string.Empty;
        [DefaultValue("")]
        public string signature = string.Empty;
        [DefaultValue("")]
        public string salt = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.playerId = _input.ReadString();
                    break;

                case 2:
                    this.bundleId = _input.ReadString();
                    break;

                case 3:
                    this.publicKeyUrl = _input.ReadString();
                    break;

                case 4:
                    this.timestamp = _input.ReadLong();
                    break;

                case 5:
                    this.signature = _input.ReadString();
                    break;

                case 6:
                    this.salt = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Null or empty strings and a zero timestamp are left out, so the receiver gets defaults
        /// for them. The key numbers here must stay the same as in ReadKey.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(this.playerId))
            {
                _output.Write(1, this.playerId);
            }
            if (!string.IsNullOrEmpty(this.bundleId))
            {
                _output.Write(2, this.bundleId);
            }
            if (!string.IsNullOrEmpty(this.publicKeyUrl))
            {
                _output.Write(3, this.publicKeyUrl);
            }
            if (this.timestamp != 0L)
            {
                _output.Write(4, this.timestamp);
            }
            if (!string.IsNullOrEmpty(this.signature))
            {
                _output.Write(5, this.signature);
            }
            if (!string.IsNullOrEmpty(this.salt))
            {
                _output.Write(6, this.salt);
            }
        }
    }
}
