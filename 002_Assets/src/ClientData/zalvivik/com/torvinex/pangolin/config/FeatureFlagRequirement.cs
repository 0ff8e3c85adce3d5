using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Refers to a feature flag by id, nested under key 11.
    /// </summary>
    public class FeatureFlagRequirement : Requirement
    {
        [DefaultValue("")]
        public string featureFlag_id = string.Empty;
        private FeatureFlag _featureFlag;
        [DefaultValue(false)]
        public bool requireFeatureOff = false;
        private bool _rwself = false;

        public FeatureFlagRequirement() : base() { }

        public FeatureFlagRequirement(ValvivexRoot root) : base(root) { }

        [JsonIgnore]
        public FeatureFlag featureFlag
        {
            // Looks the id up in GameConfig when _IsPropertyDirty reports the cache stale, then
            // keeps the result in _featureFlag.
            get { if (_IsPropertyDirty(_featureFlag, featureFlag_id)) { _featureFlag = GetDb<GameConfig>().GetFeatureFlagDatabaseById(featureFlag_id); } return _featureFlag; }
            // Assigning null stores an empty id, which Write then leaves out.
            set { featureFlag_id = value != null ? value.id : string.Empty; _featureFlag = value; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch(_key)
                {
                    case 1:
                        this.featureFlag_id = _input.ReadString ();
                        break;
                    case 2:
                        this.requireFeatureOff = _input.ReadBool ();
                        break;
                    default:
                        _input.Skip ();
                        break;
                }
            }
            else if (_key == 11)
            {
                // Routes the nested keys 1 and 2 to the switch above instead of the base.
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
                _output.Write (11, (ProtoItem)this, true);
                this._rwself = false;
            }
            else
            {
                // An empty id is omitted, and a reader keeps string.Empty.
                if (!string.IsNullOrEmpty (this.featureFlag_id))
                    _output.Write (1, this.featureFlag_id);
                if (this.requireFeatureOff)
                    _output.Write (2, this.requireFeatureOff);
            }
        }
    }
}
