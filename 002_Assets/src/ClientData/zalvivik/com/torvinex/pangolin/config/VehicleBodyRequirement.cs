using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Body reference by numeric id plus a negation flag, nested under key 12.
    /// </summary>
    public class VehicleBodyRequirement : Requirement
    {
        [DefaultValue(0)]
        public uint? body_id = null;
        private VehicleBodyConfig _body;
        [DefaultValue(false)]
        public bool requireNotHave = false;
        private bool _rwself = false;

        public VehicleBodyRequirement() : base() { }

        public VehicleBodyRequirement(ValvivexRoot root) : base(root) { }

        [JsonIgnore]
        public VehicleBodyConfig body
        {
            // A null id yields null without a GameConfig lookup.
            get { if (_IsPropertyDirty(_body, body_id)) { _body = body_id.HasValue ? GetDb<GameConfig>().GetVehicleBodyConfigById(body_id.Value) : null; } return _body; }
            set { body_id = value != null ? value.id : default(uint?); _body = value; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        // Any value read sets HasValue, including 0.
                        this.body_id = (uint?)_input.ReadUint ();
                        break;
                    case 2:
                        this.requireNotHave = _input.ReadBool ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 12)
            {
                // Routes the nested keys 1 and 2 here instead of to the base.
                this._rwself = true;
                _input.ReadObject ((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey (_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (!this._rwself)
            {
                base.Write (_output);
                this._rwself = true;
                _output.Write (12, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // Both null and 0 are omitted.
                if (this.body_id.HasValue && this.body_id.Value != 0u)
                    _output.Write (1, this.body_id.Value);
                if (this.requireNotHave)
                    _output.Write (2, this.requireNotHave);
            }
        }
    }
}
