/*
 * Envelope for a user-service request encoded as numbered protocol fields. It holds common header
 * values (request id, type, authentication ticket, app version, timestamp, device id and a
 * production-simulation flag) plus one nullable slot per payload kind. ReadKey fills whichever
 * field a key names and skips unknown keys. Write emits the id unconditionally, the other header
 * values only when they differ from their default, and every payload slot that is not null. Each
 * payload is tied to a fixed key number in both methods, so changing a key means changing it in
 * both places, in agreement with the peer that decodes it.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    public class BaseReq : ProtoItem
    {
        [DefaultValue("")]
        public string authenticationTicket = string.Empty;
        [DefaultValue("")]
        public string appVersion = string.Empty;
        [DefaultValue(0L)]
        public long timestamp;
        [DefaultValue("")]
        public string deviceUUID = string.Empty;
        /// <summary>
        /// id has no DefaultValue and is always written, so a request with id 0 still carries key
        /// 1.
        /// </summary>
        public int id;
        [DefaultValue(false)]
        public bool simulateProductionMode;
        /// <summary>
        /// UnknownReqRepType is the default and is left out of the output.
        /// </summary>
        [DefaultValue(ReqRepType.UnknownReqRepType)]
        public ReqRepType type;
        [DefaultValue((object) null)]
        public ReqLogin reqLogin;
        [DefaultValue((object) null)]
        public ReqGetClidesByFacebook reqGetClidesByFacebook;
        [DefaultValue((object) null)]
        public ReqAllInOneLogin reqAllInOneLogin;
        [DefaultValue((object) null)]
        public ReqAttachFacebook reqAttachFacebook;
        [DefaultValue((object) null)]
        public ReqAttachGameCenter reqAttachGameCenter;
        [DefaultValue((object) null)]
        public ReqGetIdentity reqGetIdentity;
        [DefaultValue((object) null)]
        public ReqAttachDeviceCintaToken reqAttachDeviceCintaToken;
        [DefaultValue((object) null)]
        public ReqAttachGooglePlay reqAttachGooglePlay;
        [DefaultValue((object) null)]
        public ReqRecoverLogin reqRecoverLogin;
        [DefaultValue((object) null)]
        public ReqValidateAuthToken reqValidateAuthToken;

        /// <summary>
        /// Keys are matched by number, and the case order need not follow key order. The hex cases
        /// are: 0x66 is 102, 0x6d is 109, 0x70 is 112, and 0x322 to 0x329 run from 802 to 809, next
        /// to the decimal 800.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id = _input.ReadInt();
                    break;

                case 2:
                    this.type = (ReqRepType) _input.ReadUint();
                    break;

                case 3:
                    this.authenticationTicket = _input.ReadString();
                    break;

                case 6:
                    this.simulateProductionMode = _input.ReadBool();
                    break;

                case 7:
                    this.appVersion = _input.ReadString();
                    break;

                case 11:
                    this.timestamp = _input.ReadLong();
                    break;

                case 12:
                    this.deviceUUID = _input.ReadString();
                    break;

                case 0x66:
                    this.reqLogin = (ReqLogin) _input.ReadObject(typeof(ReqLogin));
                    break;

                case 0x6d:
                    this.reqGetClidesByFacebook = (ReqGetClidesByFacebook) _input.ReadObject(typeof(ReqGetClidesByFacebook));
                    break;

                case 0x70:
                    this.reqAllInOneLogin = (ReqAllInOneLogin) _input.ReadObject(typeof(ReqAllInOneLogin));
                    break;

                case 800:
                    this.reqAttachFacebook = (ReqAttachFacebook) _input.ReadObject(typeof(ReqAttachFacebook));
                    break;

                case 0x322:
                    this.reqAttachGameCenter = (ReqAttachGameCenter) _input.ReadObject(typeof(ReqAttachGameCenter));
                    break;

                case 0x324:
                    this.reqGetIdentity = (ReqGetIdentity) _input.ReadObject(typeof(ReqGetIdentity));
                    break;

                case 0x326:
                    this.reqAttachDeviceCintaToken = (ReqAttachDeviceCintaToken) _input.ReadObject(typeof(ReqAttachDeviceCintaToken));
                    break;

                case 0x327:
                    this.reqAttachGooglePlay = (ReqAttachGooglePlay) _input.ReadObject(typeof(ReqAttachGooglePlay));
                    break;

                case 0x328:
                    this.reqRecoverLogin = (ReqRecoverLogin) _input.ReadObject(typeof(ReqRecoverLogin));
                    break;

                case 0x329:
                    this.reqValidateAuthToken = (ReqValidateAuthToken) _input.ReadObject(typeof(ReqValidateAuthToken));
                    break;

                // Any other key, including a payload kind this class has no field for, is skipped
                // rather than failing the whole request.
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Written even when 0, unlike the other header fields.
            _output.Write(1, this.id);
            if (this.type != ReqRepType.UnknownReqRepType)
            {
                _output.Write(2, (uint) this.type);
            }
            // IsNullOrEmpty treats a null ticket like an empty one, so both are left out; a
            // freshly built reader then keeps its empty-string initializer.
            if (!string.IsNullOrEmpty(this.authenticationTicket))
            {
                _output.Write(3, this.authenticationTicket);
            }
            if (this.simulateProductionMode)
            {
                _output.Write(6, this.simulateProductionMode);
            }
            if (!string.IsNullOrEmpty(this.appVersion))
            {
                _output.Write(7, this.appVersion);
            }
            // On the wire, a timestamp of 0 cannot be told apart from an unset one.
            if (this.timestamp != 0L)
            {
                _output.Write(11, this.timestamp);
            }
            if (!string.IsNullOrEmpty(this.deviceUUID))
            {
                _output.Write(12, this.deviceUUID);
            }
            // Payload slots are checked independently. If more than one is set, all of them are
            // written, each under its own key.
            if (this.reqLogin != null)
            {
                _output.Write(0x66, this.reqLogin, true);
            }
            if (this.reqGetClidesByFacebook != null)
            {
                _output.Write(0x6d, this.reqGetClidesByFacebook, true);
            }
            if (this.reqAllInOneLogin != null)
            {
                _output.Write(0x70, this.reqAllInOneLogin, true);
            }
            if (this.reqAttachFacebook != null)
            {
                _output.Write(800, this.reqAttachFacebook, true);
            }
            if (this.reqAttachGameCenter != null)
            {
                _output.Write(0x322, this.reqAttachGameCenter, true);
            }
            if (this.reqGetIdentity != null)
            {
                _output.Write(0x324, this.reqGetIdentity, true);
            }
            if (this.reqAttachDeviceCintaToken != null)
            {
                _output.Write(0x326, this.reqAttachDeviceCintaToken, true);
            }
            if (this.reqAttachGooglePlay != null)
            {
                _output.Write(0x327, this.reqAttachGooglePlay, true);
            }
            if (this.reqRecoverLogin != null)
            {
                _output.Write(0x328, this.reqRecoverLogin, true);
            }
            if (this.reqValidateAuthToken != null)
            {
                _output.Write(0x329, this.reqValidateAuthToken, true);
            }
        }
    }
}
