using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// A single StatCondition, nested under key 2 as inner key 1.
    /// </summary>
    public class StatRequirement : Requirement
    {
        [DefaultValue(null)]
        public StatCondition StatCondition = null;
        private bool _rwself = false;

        public StatRequirement() : base() { }

        public StatRequirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.StatCondition = (StatCondition)_input.ReadObject (typeof(StatCondition));
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 2)
            {
                // Routes the nested key 1 to StatCondition instead of to the base id.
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
                _output.Write (2, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // A null condition is omitted, and a reader keeps the null initialiser.
                if (this.StatCondition != null)
                    _output.Write (1, this.StatCondition, true);
            }
        }
    }
}
