using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// A single language string, nested under key 6 as inner key 1.
    /// </summary>
    public class LanguageRequirement : Requirement
    {
        [DefaultValue("")]
        public string Language = string.Empty;
        private bool _rwself = false;

        public LanguageRequirement() : base() { }

        public LanguageRequirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.Language = _input.ReadString ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 6)
            {
                // Routes the nested key 1 to Language instead of to the base id.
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
                _output.Write (6, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // An empty Language is not written, and a reader then keeps the empty initialiser.
                if (!string.IsNullOrEmpty (this.Language))
                    _output.Write (1, this.Language);
            }
        }
    }
}
