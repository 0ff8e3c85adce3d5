using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Flat message, keys 1–12.
    /// </summary>
    public class RaceBoostTemplate : ValvivexItem
    {
        [DefaultValue("")]
        public string id = string.Empty;
        /// <summary>
        /// Defaults to true and is written only when false, so a missing key 2 reads as enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool enabled = true;
        [DefaultValue("")]
        public string name_id = string.Empty;
        private pelvotro.sharedlang.Translation _name;
        [DefaultValue(ResourceType.NA)]
        public ResourceType quantityCurrency = ResourceType.NA;
        [DefaultValue("")]
        public string raceBuff_id = string.Empty;
        private BuffTemplate _raceBuff;
        public string[] upsells_id = new string[0];
        private ShopItemTemplate[] _upsells;
        [DefaultValue("")]
        public string image = string.Empty;
        [DefaultValue("")]
        public string backgroundColour = string.Empty;
        [DefaultValue(0)]
        public int order = 0;
        [DefaultValue(false)]
        public bool reactivateOnContinue = false;
        [DefaultValue("")]
        public string description_id = string.Empty;
        private pelvotro.sharedlang.Translation _description;
        [DefaultValue("")]
        public string applySound = string.Empty;

        public RaceBoostTemplate() : base() { }

        public RaceBoostTemplate(ValvivexRoot root) : base(root) { }

        [JsonIgnore]
        public pelvotro.sharedlang.Translation name
        {
            // name and description resolve through LangConfig; the buff and upsells resolve
            // through GameConfig.
            get { if (_IsPropertyDirty(_name, name_id)) { _name = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(name_id); } return _name; }
            set { name_id = value != null ? value.id : string.Empty; _name = value; }
        }

        [JsonIgnore]
        public BuffTemplate raceBuff
        {
            get { if (_IsPropertyDirty(_raceBuff, raceBuff_id)) { _raceBuff = GetDb<GameConfig>().GetBuffDatabaseById(raceBuff_id); } return _raceBuff; }
            set { raceBuff_id = value != null ? value.id : string.Empty; _raceBuff = value; }
        }

        [JsonIgnore]
        public ShopItemTemplate[] upsells
        {
            // Rebuilds only while _upsells is null. After the first read, changing upsells_id
            // alone leaves the cached array unchanged.
            get { if (_upsells == null) { _upsells = GetDb<GameConfig>().GetShopItemsList(upsells_id); } return _upsells; }
            // Ids come from the Id member of each item, not id.
            set { upsells_id = _GetListIds(value, o => o.Id); _upsells = value; }
        }

        [JsonIgnore]
        public pelvotro.sharedlang.Translation description
        {
            get { if (_IsPropertyDirty(_description, description_id)) { _description = GetDb<pelvotro.sharedlang.LangConfig>().GetTranslationById(description_id); } return _description; }
            set { description_id = value != null ? value.id : string.Empty; _description = value; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch(_key)
            {
                case 1:
                    this.id = _input.ReadString ();
                    break;
                case 2:
                    this.enabled = _input.ReadBool ();
                    break;
                case 3:
                    this.name_id = _input.ReadString ();
                    break;
                case 4:
                    // Stored as a uint; the cast accepts values with no named ResourceType member.
                    this.quantityCurrency = (ResourceType)_input.ReadUint ();
                    break;
                case 5:
                    this.raceBuff_id = _input.ReadString ();
                    break;
                case 6:
                    this.upsells_id = _input.ReadStrings ();
                    break;
                case 7:
                    this.image = _input.ReadString ();
                    break;
                case 8:
                    this.backgroundColour = _input.ReadString ();
                    break;
                case 9:
                    // ZigZag pair with WriteZ at key 9. Switching to plain ReadInt would misread
                    // the value.
                    this.order = _input.ReadIntZ ();
                    break;
                case 10:
                    this.reactivateOnContinue = _input.ReadBool ();
                    break;
                case 11:
                    this.description_id = _input.ReadString ();
                    break;
                case 12:
                    this.applySound = _input.ReadString ();
                    break;
                default:
                    _input.Skip ();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Unlike the other templates, an empty id is left out here.
            if (!string.IsNullOrEmpty (this.id))
                _output.Write (1, this.id);
            if (!this.enabled)
                _output.Write (2, this.enabled);
            if (!string.IsNullOrEmpty (this.name_id))
                _output.Write (3, this.name_id);
            if (this.quantityCurrency != ResourceType.NA)
                _output.Write (4, (uint)this.quantityCurrency);
            if (!string.IsNullOrEmpty (this.raceBuff_id))
                _output.Write (5, this.raceBuff_id);
            // Written on every call, even when the array is empty.
            _output.Write (6, this.upsells_id);
            if (!string.IsNullOrEmpty (this.image))
                _output.Write (7, this.image);
            if (!string.IsNullOrEmpty (this.backgroundColour))
                _output.Write (8, this.backgroundColour);
            if (this.order != 0)
                _output.WriteZ (9, this.order);
            if (this.reactivateOnContinue)
                _output.Write (10, this.reactivateOnContinue);
            if (!string.IsNullOrEmpty (this.description_id))
                _output.Write (11, this.description_id);
            if (!string.IsNullOrEmpty (this.applySound))
                _output.Write (12, this.applySound);
        }
    }
}
