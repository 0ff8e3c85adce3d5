namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class BalanceConstants : ValvivexItem
    {
        /// <summary>
        /// id has no DefaultValue and is always written under key 1, even when empty.
        /// </summary>
        public string id = string.Empty;

        /// <summary>
        /// Vertical distance in pixels that a player's vehicle will shift upwards when it has a single combined barrel.
        /// </summary>
        [DefaultValue(0)]
        public int PlayerVehicleHeightWhenHeld = 0;
        public Resource[] ContinueCosts = new Resource[0];

        /// <summary>
        /// How much XP the player needs in order to reach a given level
        /// </summary>
        public XPBalanceTableItem[] XPBalanceTable = new XPBalanceTableItem[0];

        /// <summary>
        /// The increase in mission difficulty per particular unit (defined by <see cref="MissionTargetOpCode"/>)
        /// </summary>
        [DefaultValue(0f)]
        public float MissionDifficultyIncrease = 0f;

        /// <summary>
        /// The increase in rival XP bonus given per particular unit of <see cref="CustomMetricsDefinition.MissionCountOpCode"/>.
        /// </summary>
        [DefaultValue(0f)]
        public float RivalXPBonusIncrease = 0f;

        /// <summary>
        /// Basic rival spawn interval at the start of the game, in centimeters. Can be adjusted using buffs defined by <see cref="BuffTemplate"/>.
        /// </summary>
        [DefaultValue(0L)]
        public long RivalSpawnInterval = 0L;

        /// <summary>
        /// The minimum distance a rival needs to be from a spawn point, in centimeters, for it to be eligible to spawn.
        /// </summary>
        [DefaultValue(0L)]
        public long RivalSpawnMinDistance = 0L;

        /// <summary>
        /// Boss minimum spawn interval, in centimeters.
        /// </summary>
        [DefaultValue(0L)]
        public long BossMinSpawnInterval = 0L;

        /// <summary>
        /// Boss maximum spawn interval, in centimeters.
        /// </summary>
        [DefaultValue(0L)]
        public long BossMaxSpawnInterval = 0L;

        /// <summary>
        /// Transformation minimum spawn interval, in centimeters.
        /// </summary>
        [DefaultValue(0L)]
        public long TransformationMinSpawnInterval = 0L;

        /// <summary>
        /// Transformation maximum spawn interval, in centimeters.
        /// </summary>
        [DefaultValue(0L)]
        public long TransformationMaxSpawnInterval = 0L;
        /// <summary>
        /// The rate at which shields will be depleted from player owned vehicles in absolute units per second.
        /// An applicable buff will always override this value. The parameter is inactive-no shields will be depleted-when 0.
        /// </summary>
        [DefaultValue(0f)]
        public float ShieldDepleteRate = 0f;
        // Empty protobuf constructor
        public BalanceConstants() { }

        // Unity constructor
        public BalanceConstants(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            // Key numbers have gaps (2 to 4 and 7 to 12). Those keys are skipped if they appear
            // rather than assigned to any field.
            switch (_key)
            {
                case 1: id = _input.ReadString(); break;
                case 5: PlayerVehicleHeightWhenHeld = _input.ReadInt(); break;
                case 6: ContinueCosts = (Resource[])_input.ReadObjects(typeof(Resource)); break;
                case 13: XPBalanceTable = (XPBalanceTableItem[])_input.ReadObjects(typeof(XPBalanceTableItem)); break;
                case 14: MissionDifficultyIncrease = _input.ReadFloat(); break;
                case 15: RivalXPBonusIncrease = _input.ReadFloat(); break;
                // Spawn intervals and distances are longs in centimeters, and 0 is their default.
                case 16: RivalSpawnInterval = _input.ReadLong(); break;
                case 17: RivalSpawnMinDistance = _input.ReadLong(); break;
                // Each min/max pair is read independently. Keeping a minimum no greater than its
                // maximum is left to the data.
                case 18: BossMinSpawnInterval = _input.ReadLong(); break;
                case 19: BossMaxSpawnInterval = _input.ReadLong(); break;
                case 20: TransformationMinSpawnInterval = _input.ReadLong(); break;
                case 21: TransformationMaxSpawnInterval = _input.ReadLong(); break;
                // A rate of 0 means no shield depletion. 0 is also the omitted default, so an
                // inactive rate is never written.
                case 22: ShieldDepleteRate = _input.ReadFloat(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Written unconditionally, so every record carries key 1 even with an empty id.
            _output.Write(1, id);
            if (PlayerVehicleHeightWhenHeld != 0)
            {
                _output.Write(5, PlayerVehicleHeightWhenHeld);
            }
            // Arrays are written whenever non-null, even with no elements. A missing key leaves
            // the empty initializer.
            if (ContinueCosts != null)
            {
                _output.Write(6, ContinueCosts);
            }
            if (XPBalanceTable != null)
            {
                _output.Write(13, XPBalanceTable);
            }
            // Each scalar check compares against the field's initializer. Changing one without the
            // other makes a value equal to the check vanish on write and read back as the
            // initializer.
            if (MissionDifficultyIncrease != 0f)
            {
                _output.Write(14, MissionDifficultyIncrease);
            }
            if (RivalXPBonusIncrease != 0f)
            {
                _output.Write(15, RivalXPBonusIncrease);
            }
            if (RivalSpawnInterval != 0L)
            {
                _output.Write(16, RivalSpawnInterval);
            }
            if (RivalSpawnMinDistance != 0L)
            {
                _output.Write(17, RivalSpawnMinDistance);
            }
            if (BossMinSpawnInterval != 0L)
            {
                _output.Write(18, BossMinSpawnInterval);
            }
            if (BossMaxSpawnInterval != 0L)
            {
                _output.Write(19, BossMaxSpawnInterval);
            }
            if (TransformationMinSpawnInterval != 0L)
            {
                _output.Write(20, TransformationMinSpawnInterval);
            }
            if (TransformationMaxSpawnInterval != 0L)
            {
                _output.Write(21, TransformationMaxSpawnInterval);
            }
            if (ShieldDepleteRate != 0f)
            {
                _output.Write(22, ShieldDepleteRate);
            }
        }
    }
}
