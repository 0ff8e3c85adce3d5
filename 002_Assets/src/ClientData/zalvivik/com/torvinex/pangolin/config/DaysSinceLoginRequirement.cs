using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Day bounds nested under key 8. MaxDays defaults to -1, and that value is never written.
    /// </summary>
    public class DaysSinceLoginRequirement : Requirement
    {
        [DefaultValue(0f)]
        public float MinDays = 0f;
        [DefaultValue(-1f)]
        public float MaxDays = -1f;
        private bool _rwself = false;

        public DaysSinceLoginRequirement() : base() { }

        public DaysSinceLoginRequirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.MinDays = _input.ReadFloat ();
                        break;
                    case 2:
                        this.MaxDays = _input.ReadFloat ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 8)
            {
                // Routes the inner keys 1 and 2 to MinDays and MaxDays instead of to the base.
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
                _output.Write (8, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // A value equal to its field initialiser (0 or -1) is omitted, and a reader keeps
                // the initialiser. The defaults here and on the fields must stay equal.
                if (this.MinDays != 0f)
                    _output.Write (1, this.MinDays);
                if (this.MaxDays != -1f)
                    _output.Write (2, this.MaxDays);
            }
        }
    }
}
