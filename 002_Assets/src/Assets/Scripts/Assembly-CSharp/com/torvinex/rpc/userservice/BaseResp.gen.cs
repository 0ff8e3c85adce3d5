/*
 * Envelope for a user-service response in the same numbered-field encoding as the request. id and
 * type identify which request it answers; status, errorCode, errorMessage, shard and clide carry
 * the outcome; and one nullable slot per payload kind holds the result body. ReadKey assigns
 * fields by key and skips unknown keys, while Write always emits id and type and emits the rest
 * only when set. Most payload keys match the request's, but the Facebook clide lookup result uses
 * 0x132 (306) here against 0x6d on the request side, so keys must be checked per class, not copied
 * across.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    public class BaseResp : ProtoItem
    {
        /// <summary>
        /// errorCode and shard read back as 0 when absent, because Write skips them at 0.
        /// </summary>
        [DefaultValue(0)]
        public int errorCode;
        [DefaultValue(0)]
        public int shard;
        [DefaultValue("")]
        public string errorMessage = string.Empty;
        [DefaultValue(ReqRepStatus.UnknownReqRepStatus)]
        public ReqRepStatus status;
        [DefaultValue("")]
        public string clide = string.Empty;
        /// <summary>
        /// id and type carry no DefaultValue and Write emits both unconditionally, so a reader
        /// always receives keys 1 and 2.
        /// </summary>
        public int id;
        public ReqRepType type;
        [DefaultValue((object) null)]
        public RespLogin respLogin;
        [DefaultValue((object) null)]
        public RespGetClidesByFacebook respGetClidesByFacebook;
        [DefaultValue((object) null)]
        public RespAllInOneLogin respAllInOneLogin;
        [DefaultValue((object) null)]
        public RespAttachFacebook respAttachFacebook;
        [DefaultValue((object) null)]
        public RespAttachGameCenter respAttachGameCenter;
        [DefaultValue((object) null)]
        public RespGetIdentity respGetIdentity;
        [DefaultValue((object) null)]
        public RespAttachDeviceCintaToken respAttachDeviceCintaToken;
        [DefaultValue((object) null)]
        public RespAttachGooglePlay respAttachGooglePlay;
        [DefaultValue((object) null)]
        public RespRecoverLogin respRecoverLogin;
        [DefaultValue((object) null)]
        public RespValidateAuthToken respValidateAuthToken;

        /// <summary>
        /// The hex keys are: 0x66 is 102, 0x70 is 112, 0x132 is 306, and 0x322 to 0x329 are 802 to
        /// 809.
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
                    this.status = (ReqRepStatus) _input.ReadUint();
                    break;

                case 4:
                    this.errorCode = _input.ReadInt();
                    break;

                case 5:
                    this.errorMessage = _input.ReadString();
                    break;

                case 8:
                    this.shard = _input.ReadInt();
                    break;

                case 10:
                    this.clide = _input.ReadString();
                    break;

                case 0x66:
                    this.respLogin = (RespLogin) _input.ReadObject(typeof(RespLogin));
                    break;

                case 0x70:
                    this.respAllInOneLogin = (RespAllInOneLogin) _input.ReadObject(typeof(RespAllInOneLogin));
                    break;

                case 0x132:
                    this.respGetClidesByFacebook = (RespGetClidesByFacebook) _input.ReadObject(typeof(RespGetClidesByFacebook));
                    break;

                case 800:
                    this.respAttachFacebook = (RespAttachFacebook) _input.ReadObject(typeof(RespAttachFacebook));
                    break;

                case 0x322:
                    this.respAttachGameCenter = (RespAttachGameCenter) _input.ReadObject(typeof(RespAttachGameCenter));
                    break;

                case 0x324:
                    this.respGetIdentity = (RespGetIdentity) _input.ReadObject(typeof(RespGetIdentity));
                    break;

                case 0x326:
                    this.respAttachDeviceCintaToken = (RespAttachDeviceCintaToken) _input.ReadObject(typeof(RespAttachDeviceCintaToken));
                    break;

                case 0x327:
                    this.respAttachGooglePlay = (RespAttachGooglePlay) _input.ReadObject(typeof(RespAttachGooglePlay));
                    break;

                case 0x328:
                    this.respRecoverLogin = (RespRecoverLogin) _input.ReadObject(typeof(RespRecoverLogin));
                    break;

                case 0x329:
                    this.respValidateAuthToken = (RespValidateAuthToken) _input.ReadObject(typeof(RespValidateAuthToken));
                    break;

                // Unrecognised keys are skipped, so a response carrying a payload this class has
                // no field for still decodes.
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.id);
            // Cast to uint to match the ReadUint in ReadKey. It is written even when the type is
            // UnknownReqRepType.
            _output.Write(2, (uint) this.type);
            // An unknown status is the default and is left out, so a reader sees
            // UnknownReqRepStatus when key 3 is absent.
            if (this.status != ReqRepStatus.UnknownReqRepStatus)
            {
                _output.Write(3, (uint) this.status);
            }
            if (this.errorCode != 0)
            {
                _output.Write(4, this.errorCode);
            }
            if (!string.IsNullOrEmpty(this.errorMessage))
            {
                _output.Write(5, this.errorMessage);
            }
            if (this.shard != 0)
            {
                _output.Write(8, this.shard);
            }
            if (!string.IsNullOrEmpty(this.clide))
            {
                _output.Write(10, this.clide);
            }
            // Every non-null payload is written under its own key; nothing here limits a response
            // to a single payload.
            if (this.respLogin != null)
            {
                _output.Write(0x66, this.respLogin, true);
            }
            if (this.respAllInOneLogin != null)
            {
                _output.Write(0x70, this.respAllInOneLogin, true);
            }
            if (this.respGetClidesByFacebook != null)
            {
                _output.Write(0x132, this.respGetClidesByFacebook, true);
            }
            if (this.respAttachFacebook != null)
            {
                _output.Write(800, this.respAttachFacebook, true);
            }
            if (this.respAttachGameCenter != null)
            {
                _output.Write(0x322, this.respAttachGameCenter, true);
            }
            if (this.respGetIdentity != null)
            {
                _output.Write(0x324, this.respGetIdentity, true);
            }
            if (this.respAttachDeviceCintaToken != null)
            {
                _output.Write(0x326, this.respAttachDeviceCintaToken, true);
            }
            if (this.respAttachGooglePlay != null)
            {
                _output.Write(0x327, this.respAttachGooglePlay, true);
            }
            if (this.respRecoverLogin != null)
            {
                _output.Write(0x328, this.respRecoverLogin, true);
            }
            if (this.respValidateAuthToken != null)
            {
                _output.Write(0x329, this.respValidateAuthToken, true);
            }
        }
    }
}
