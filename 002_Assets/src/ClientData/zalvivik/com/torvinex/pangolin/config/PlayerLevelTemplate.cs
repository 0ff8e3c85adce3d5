using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Flat message, keys 1–13, with no nested sub-message for its own fields.
    /// </summary>
    public class PlayerLevelTemplate : ValvivexItem
    {
        public string id = string.Empty;
        [DefaultValue(0)]
        public int Level;
        [DefaultValue(0)]
        public int XpRequired;
        public Resource[] Rewards = new Resource[0];
        /// <summary>
        /// Every reward scale defaults to 1 and is written only when it differs from exactly 1f.
        /// </summary>
        [DefaultValue(1f)]
        public float RewardScaleSoftCurrency1 = 1f;
        [DefaultValue(1f)]
        public float RewardScalePremium = 1f;
        [DefaultValue(1f)]
        public float RewardScaleXp = 1f;
        private VehicleTemplate _DisplayVehicleReward;
        [DefaultValue("")]
        public string DisplayVehicleReward_id = string.Empty;
        private VehicleTemplate _DisplayTransformationReward;
        [DefaultValue("")]
        public string DisplayTransformationReward_id = string.Empty;
        private ChestTemplate _DisplayChestReward;
        [DefaultValue("")]
        public string DisplayChestReward_id = string.Empty;
        [DefaultValue(1f)]
        public float RewardScaleEventCurrency1 = 1f;
        [DefaultValue(false)]
        public bool RefreshFuel = false;
        /// <summary>
        /// Stays null unless key 13 is present. Written only when non-null.
        /// </summary>
        [DefaultValue(null)]
        public PlayerLevelGenericRewardTemplate DisplayCustomReward = null;

        public PlayerLevelTemplate() : base() { }

        public PlayerLevelTemplate(ValvivexRoot root) : base(root) { }

        [JsonIgnore]
        public VehicleTemplate DisplayVehicleReward
        {
            // Each of the three references resolves by id through its own GameConfig lookup.
            // Vehicle and transformation share VehicleTemplate but use different lookups, so the
            // ids are not interchangeable.
            get { if (_IsPropertyDirty(_DisplayVehicleReward, DisplayVehicleReward_id)) { _DisplayVehicleReward = GetDb<GameConfig>().GetPlayerVehicleDatabaseById(DisplayVehicleReward_id); } return _DisplayVehicleReward; }
            set { DisplayVehicleReward_id = value != null ? value.id : string.Empty; _DisplayVehicleReward = value; }
        }

        [JsonIgnore]
        public VehicleTemplate DisplayTransformationReward
        {
            get { if (_IsPropertyDirty(_DisplayTransformationReward, DisplayTransformationReward_id)) { _DisplayTransformationReward = GetDb<GameConfig>().GetTransformationVehicleDatabaseById(DisplayTransformationReward_id); } return _DisplayTransformationReward; }
            set { DisplayTransformationReward_id = value != null ? value.id : string.Empty; _DisplayTransformationReward = value; }
        }

        [JsonIgnore]
        public ChestTemplate DisplayChestReward
        {
            get { if (_IsPropertyDirty(_DisplayChestReward, DisplayChestReward_id)) { _DisplayChestReward = GetDb<GameConfig>().GetChestDatabaseById(DisplayChestReward_id); } return _DisplayChestReward; }
            set { DisplayChestReward_id = value != null ? value.id : string.Empty; _DisplayChestReward = value; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch(_key)
            {
                case 1:
                    this.id = _input.ReadString ();
                    break;
                case 2:
                    this.Level = _input.ReadIntZ ();
                    break;
                case 3:
                    this.XpRequired = _input.ReadIntZ ();
                    break;
                case 4:
                    // The runtime cast succeeds only if ReadObjects built an array of Resource.
                    this.Rewards = (Resource[])(object)_input.ReadObjects (typeof(Resource));
                    break;
                case 5:
                    this.RewardScaleSoftCurrency1 = _input.ReadFloat ();
                    break;
                case 6:
                    this.RewardScalePremium = _input.ReadFloat ();
                    break;
                case 7:
                    this.RewardScaleXp = _input.ReadFloat ();
                    break;
                case 8:
                    this.DisplayVehicleReward_id = _input.ReadString ();
                    break;
                case 9:
                    this.DisplayTransformationReward_id = _input.ReadString ();
                    break;
                case 10:
                    this.DisplayChestReward_id = _input.ReadString ();
                    break;
                case 11:
                    this.RewardScaleEventCurrency1 = _input.ReadFloat ();
                    break;
                case 12:
                    this.RefreshFuel = _input.ReadBool ();
                    break;
                case 13:
                    // The cast fails unless the object read is a PlayerLevelGenericRewardTemplate.
                    this.DisplayCustomReward = (PlayerLevelGenericRewardTemplate)_input.ReadObject (typeof(PlayerLevelGenericRewardTemplate));
                    break;
                default:
                    _input.Skip ();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // id is written on every call, even when empty, unlike the other strings.
            _output.Write (1, this.id);
            if (this.Level != 0)
                _output.WriteZ (2, this.Level);
            if (this.XpRequired != 0)
                _output.WriteZ (3, this.XpRequired);
            // A null Rewards writes nothing and reads back as the empty array from the
            // initialiser.
            if (this.Rewards != null)
                _output.Write (4, (valvivex.ProtoItem[])this.Rewards);
            if (this.RewardScaleSoftCurrency1 != 1f)
                _output.Write (5, this.RewardScaleSoftCurrency1);
            if (this.RewardScalePremium != 1f)
                _output.Write (6, this.RewardScalePremium);
            if (this.RewardScaleXp != 1f)
                _output.Write (7, this.RewardScaleXp);
            // The display ids are omitted when empty, matching their string.Empty initialisers.
            if (!string.IsNullOrEmpty (this.DisplayVehicleReward_id))
                _output.Write (8, this.DisplayVehicleReward_id);
            if (!string.IsNullOrEmpty (this.DisplayTransformationReward_id))
                _output.Write (9, this.DisplayTransformationReward_id);
            if (!string.IsNullOrEmpty (this.DisplayChestReward_id))
                _output.Write (10, this.DisplayChestReward_id);
            if (this.RewardScaleEventCurrency1 != 1f)
                _output.Write (11, this.RewardScaleEventCurrency1);
            if (this.RefreshFuel)
                _output.Write (12, this.RefreshFuel);

            if (this.DisplayCustomReward != null)
                _output.Write (13, this.DisplayCustomReward, true);
        }
    }
}
