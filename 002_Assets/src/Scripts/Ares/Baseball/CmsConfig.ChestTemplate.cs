/*
 * Describes a chest: its type, sprites, prefab, icon, value amount and its own Rewards, plus two
 * Translation links that are stored as ids and resolved from LangConfig when read. GetRewards
 * builds the full reward list by appending the GameConfig ChestTemplateItems whose chest_id equals
 * this id to Rewards, and caches the result in _allRewards. Read and SetRoot clear that cache, so
 * a new stream or a new root forces a rebuild on the next GetRewards call.
 */
namespace pelvotro.pangolin.config
{
    using pelvotro.sharedlang;
    using valvivex;
    using System.ComponentModel;
    using System.Linq;
    using JsonFx.Json;

    /// <summary>
    /// Chest configurations - Used with Chest Orbs in races
    /// </summary>

    public class ChestTemplate : ValvivexItem
    {
        [DefaultValue(ChestType.All)]
        public ChestType chestType = ChestType.All;

        private Translation _ChestName;
        [DefaultValue("")]
        public string ChestName_id = string.Empty;
        public string id = string.Empty;
        [DefaultValue("")]
        public string ChestOpenSprite = string.Empty;
        [DefaultValue("")]
        public string ChestClosedSprite = string.Empty;
        /// <summary>
        /// Defaults to true, so Write stores key 7 only when it is false.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowUnlockSequence = true;
        public Reward[] Rewards = new Reward[0];
        [DefaultValue("")]
        public string ChestValueSprite = string.Empty;
        [DefaultValue(0)]
        public int ChestValueAmount = 0;
        [DefaultValue("")]
        public string UIEnableGroup = string.Empty;
        [DefaultValue("")]
        public string prefab = string.Empty;

        private Translation _ChestValueTranslation;
        [DefaultValue("")]
        public string ChestValueTranslation_id = string.Empty;
        [DefaultValue("")]
        public string Icon = string.Empty;
        /// <summary>
        /// Length of Rewards when _allRewards was last built. It starts at -1, which never matches
        /// a real length, so the first GetRewards call always builds.
        /// </summary>
        private int allRewardsRewardsLength = -1;

        /// <summary>
        /// Holds this template's own Rewards followed by the matching ChestTemplateItems; null
        /// means it must be rebuilt.
        /// </summary>
        private Reward[] _allRewards;
        // Empty protobuf constructor
        public ChestTemplate() { }

        // Unity constructor
        public ChestTemplate(ValvivexRoot root) : base(root) { }

        [JsonIgnore]

        /// <summary>
        /// This is the chest name (short version)
        /// Linked node (see <seealso cref="Viz.ValvivexItem.GetDb{ConfigType}"/>).
        /// </summary>
        public Translation ChestName {
            get {
                // Looks the translation up by id only when _IsPropertyDirty flags the cache;
                // ChestValueTranslation below follows the same pattern.
                if (_IsPropertyDirty(_ChestName, ChestName_id))
                {
                    _ChestName = GetDb<LangConfig>().GetTranslationById(ChestName_id);
                }
                return _ChestName;
            }
            set {
                // A null value clears the id to string.Empty, so Write leaves key 4 out.
                ChestName_id = value != null ? value.id : string.Empty;
                _ChestName = value;
            }
        }

        [JsonIgnore]

        /// <summary>
        /// This is the appropriate lang file translation for the amount the user has
        /// Linked node (see <seealso cref="Viz.ValvivexItem.GetDb{ConfigType}"/>).
        /// </summary>
        public Translation ChestValueTranslation {
            get {
                if (_IsPropertyDirty(_ChestValueTranslation, ChestValueTranslation_id))
                {
                    _ChestValueTranslation = GetDb<LangConfig>().GetTranslationById(ChestValueTranslation_id);
                }
                return _ChestValueTranslation;
            }
            set {
                ChestValueTranslation_id = value != null ? value.id : string.Empty;
                _ChestValueTranslation = value;
            }
        }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                case 1: id = _input.ReadString(); break;
                case 2: chestType = (ChestType)_input.ReadUint(); break;
                // Rewards are read with Reward.ReadAndCreate passed to ReadObjects, so each
                // element is created through that method rather than from the type alone.
                case 3: Rewards = (Reward[])_input.ReadObjects(typeof(Reward), Reward.ReadAndCreate); break;
                case 4: ChestName_id = _input.ReadString(); break;
                case 5: ChestOpenSprite = _input.ReadString(); break;
                case 6: ChestClosedSprite = _input.ReadString(); break;
                case 7: ShowUnlockSequence = _input.ReadBool(); break;
                case 8: ChestValueSprite = _input.ReadString(); break;
                case 9: ChestValueAmount = _input.ReadInt(); break;
                case 10: UIEnableGroup = _input.ReadString(); break;
                case 11: prefab = _input.ReadString(); break;
                case 12: ChestValueTranslation_id = _input.ReadString(); break;
                case 13: Icon = _input.ReadString(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, id);
            // chestType is stored as a uint and is omitted when its numeric value is 0.
            if (chestType != 0)
            {
                _output.Write(2, (uint) chestType);
            }
            if (Rewards != null)
            {
                _output.Write(3, Rewards);
            }
            if (!string.IsNullOrEmpty(ChestName_id))
            {
                _output.Write(4, ChestName_id);
            }
            if (!string.IsNullOrEmpty(ChestOpenSprite))
            {
                _output.Write(5, ChestOpenSprite);
            }
            if (!string.IsNullOrEmpty(ChestClosedSprite))
            {
                _output.Write(6, ChestClosedSprite);
            }
            if (!ShowUnlockSequence)
            {
                _output.Write(7, ShowUnlockSequence);
            }
            if (!string.IsNullOrEmpty(ChestValueSprite))
            {
                _output.Write(8, ChestValueSprite);
            }
            if (ChestValueAmount != 0)
            {
                _output.Write(9, ChestValueAmount);
            }
            if (!string.IsNullOrEmpty(UIEnableGroup))
            {
                _output.Write(10, UIEnableGroup);
            }
            if (!string.IsNullOrEmpty(prefab))
            {
                _output.Write(11, prefab);
            }
            if (!string.IsNullOrEmpty(ChestValueTranslation_id))
            {
                _output.Write(12, ChestValueTranslation_id);
            }
            if (!string.IsNullOrEmpty(Icon))
            {
                _output.Write(13, Icon);
            }
        }

        public override void Read(ProtoInput input) {
            // The cache is cleared before base.Read because a new Rewards array of the same length
            // would otherwise pass the length check in GetRewards and return the old list.
            _allRewards = null;
            base.Read(input);
        }

        public override ValvivexItem SetRoot(ValvivexRoot root)
        {
            // Only a different root clears the cache and is passed to base.SetRoot; passing the
            // current root keeps the built list.
            if (root != _root) {
                _allRewards = null;
                base.SetRoot(root);
            }
            return this;
        }

        public Reward[] GetRewards() {
            // The length check catches Rewards being replaced by an array of another size, but not
            // a same-length replacement or changes to ChestTemplateItems; those need Read or a new
            // root to clear _allRewards.
            if (_allRewards == null || allRewardsRewardsLength != Rewards.Length) {
                // Own Rewards come first, then matches in ChestTemplateItems order. With 2 own
                // rewards and 3 items whose chest_id equals id, the result has 5 entries and
                // allRewardsRewardsLength becomes 2.
                _allRewards = Rewards.Concat(GetDb<GameConfig>().ChestTemplateItems.Where(item => item.chest_id == id)).ToArray();
                allRewardsRewardsLength = Rewards.Length;
            }
            return _allRewards;
        }

    }
}
