using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Environment flags and an exclusion list, nested under key 10.
    /// </summary>
    public class EnvironmentRequirement : Requirement
    {
        [DefaultValue(false)]
        public bool requireDebug = false;
        [DefaultValue(false)]
        public bool requireRelease = false;
        /// <summary>
        /// Starts as an empty array, so a message without key 3 leaves it non-null.
        /// </summary>
        public string[] excludeEnvironments = new string[0];
        private bool _rwself = false;

        public EnvironmentRequirement() : base() { }

        public EnvironmentRequirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.requireDebug = _input.ReadBool ();
                        break;
                    case 2:
                        this.requireRelease = _input.ReadBool ();
                        break;
                    case 3:
                        this.excludeEnvironments = _input.ReadStrings ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 10)
            {
                // Set so the nested message's keys 1–3 reach the switch above instead of the base.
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
                _output.Write (10, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // The flags are written only when true; an absent key reads back as the false
                // initialiser.
                if (this.requireDebug)
                    _output.Write (1, this.requireDebug);
                if (this.requireRelease)
                    _output.Write (2, this.requireRelease);
                // Written on every call, unlike the two flags.
                _output.Write (3, this.excludeEnvironments);
            }
        }
    }
}
