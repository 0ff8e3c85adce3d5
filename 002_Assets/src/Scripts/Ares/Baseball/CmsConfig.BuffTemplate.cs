namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    /// <summary>
    /// Provides default configuration options for in-race buffs. Some buffs may only use a subset of these fields
    /// in their unique logic, with other buffs using a different set. Adding new buff types may come with
    /// built-in support for new fields.
    /// </summary>

    public class BuffTemplate : ValvivexItem
    {

        /// <summary>
        /// id has no DefaultValue and is always written under key 1, even when empty.
        /// </summary>
        public string id = string.Empty;

        /// <summary>
        /// Immediate minimum damage applied upon collection.
        /// </summary>
        [DefaultValue(0)]
        public int damage = 0;

        /// <summary>
        /// Immediate minimum healing done upon collection.
        /// </summary>
        [DefaultValue(0)]
        public int heal = 0;

        /// <summary>
        /// Flat amount of absolute damage added to all player emitters as long as the buff is active.
        /// </summary>
        [DefaultValue(0)]
        public int damageBonus = 0;

        /// <summary>
        /// A flat amount of extra absolute shots fired from all player emitters.
        /// </summary>
        [DefaultValue(0)]
        public int extraShots = 0;

        /// <summary>
        /// Flat amount of extra absolute shield points added to all player owned vehicles as long as the buff is active.
        /// </summary>
        [DefaultValue(0)]
        public int shields = 0;

        /// <summary>
        /// Rate of multiplicative boost to damage done by player emitters.
        /// </summary>
        [DefaultValue(1f)]
        public float damageModifier = 1.0f;

        /// <summary>
        /// Rate of additive speed increase to primary weapons of all player owned vehicles.
        /// </summary>
        [DefaultValue(0f)]
        public float speedBonus = 0f;

        /// <summary>
        /// Rate of multiplicative boost to speed.
        /// </summary>
        [DefaultValue(1f)]
        public float speedModifer = 1.0f;

        /// <summary>
        /// Rate of multiplicative boost to fire rate of the emitters.
        /// </summary>
        [DefaultValue(1f)]
        public float fireRateModifier = 1.0f;

        /// <summary>
        /// Rate of multiplicative reduction to the relative difficulty of vehicles nearby.
        /// </summary>
        [DefaultValue(1f)]
        public float difficultyModifier = 1.0f;

        /// <summary>
        /// Whether or not to grant the buff holder temporary invincibility.
        /// </summary>
        [DefaultValue(false)]
        public bool invulnerable = false;

        /// <summary>
        /// Whether or not the buff holder's shots are piercing.
        /// </summary>
        [DefaultValue(false)]
        public bool piercing = false;

        /// <summary>
        /// Whether or not the buff wipes the screen.
        /// </summary>
        [DefaultValue(false)]
        public bool screenWipe = false;

        /// <summary>
        /// Stack count restriction.
        /// </summary>
        [DefaultValue(0)]
        public int stacks = 0;

        /// <summary>
        /// Method of expiry.
        /// </summary>
        [DefaultValue(BuffLifetimeType.Timed)]
        public BuffLifetimeType lifeTimeType = BuffLifetimeType.Timed;

        /// <summary>
        /// Length of time to expire after a default buff is created, measured in seconds.
        /// </summary>
        [DefaultValue(0.0f)]
        public float duration = 0.0f;

        /// <summary>
        /// Amount of shots spawned per barrel.
        /// </summary>
        [DefaultValue(1)]
        public int shotCountModifier = 1;

        /// <summary>
        /// Empty means no effect. It is written only when non-empty and reads back as string.Empty
        /// when absent.
        /// </summary>
        [DefaultValue("")]
        public string effect = string.Empty;

        /// <summary>
        /// Whether or not to enable autopilot.
        /// </summary>
        [DefaultValue(false)]
        public bool magnet = false;

        /// <summary>
        /// Rate of shrink in collision circle size.
        /// </summary>
        [DefaultValue(1f)]
        public float collisionScaleModifier = 1f;

        /// <summary>
        /// (Unused)
        /// </summary>
        [DefaultValue(0f)]
        public float difficultyBonus = 0f;

        /// <summary>
        /// Rate of boost to score. All score increasing events are captured.
        /// </summary>
        [DefaultValue(1f)]
        public float scoreModifier = 1f;

        /// <summary>
        /// (Unused)
        /// </summary>
        [DefaultValue(false)]
        public bool zoom = false;


        /// <summary>
        /// The mission target counter associated with this buff.
        /// </summary>
        [DefaultValue(MissionTagType.NA)]
        public MissionTagType missionTag = MissionTagType.NA;

        /// <summary>
        /// Whether or not successive collections reset the buff's expiry countdown.
        /// </summary>
        [DefaultValue(false)]
        public bool refreshDurationOnStack = false;

        /// <summary>
        /// Rate of bonus to cash.
        /// </summary>
        [DefaultValue(1f)]
        public float cashModifier = 1f;

        /// <summary>
        /// Whether or not to grant a critical bonus for performed speed pads.
        /// </summary>
        [DefaultValue(false)]
        public bool critical = false;

        /// <summary>
        /// SFX associated when the buff is picked up.
        /// </summary>
        [DefaultValue("")]
        public string sfxEvent = string.Empty;

        /// <summary>
        /// Rate of boost to experience.
        /// </summary>
        [DefaultValue(1f)]
        public float xpModifier = 1f;

        /// <summary>
        /// defines the rounds to boost duration
        /// </summary>
        [DefaultValue(0.0f)]
        public float boostedExtraDuration = 0.0f;

        /// <summary>
        /// if true, the buff has extra duration until the end of the round (only in combination with boostedExtraDuration)
        /// </summary>
        [DefaultValue(false)]
        public bool durationBoost = false;
        // Empty protobuf constructor
        public BuffTemplate() { }

        // Unity constructor
        public BuffTemplate(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            // Key numbers do not follow declaration order: shields is 30 and extraShots is 31. Key
            // 2 is not handled and is skipped.
            switch (_key)
            {
                case 1: id = _input.ReadString(); break;
                case 3: damage = _input.ReadInt(); break;
                case 4: heal = _input.ReadInt(); break;
                case 5: damageBonus = _input.ReadInt(); break;
                // Multiplicative modifiers start at 1 and additive bonuses at 0, so a missing key
                // leaves each one neutral. A missing damageModifier stays 1, not 0, and a missing
                // damageBonus adds 0.
                case 6: damageModifier = _input.ReadFloat(); break;
                case 7: speedBonus = _input.ReadFloat(); break;
                case 8: speedModifer = _input.ReadFloat(); break;
                case 9: fireRateModifier = _input.ReadFloat(); break;
                case 10: difficultyModifier = _input.ReadFloat(); break;
                case 11: invulnerable = _input.ReadBool(); break;
                case 12: piercing = _input.ReadBool(); break;
                case 13: screenWipe = _input.ReadBool(); break;
                case 14: stacks = _input.ReadInt(); break;
                // Enums travel as uints. A cast in C# accepts any number, so a value outside the
                // enum's named members is stored as is.
                case 15: lifeTimeType = (BuffLifetimeType) _input.ReadUint(); break;
                case 16: duration = _input.ReadFloat(); break;
                case 17: shotCountModifier = _input.ReadInt(); break;
                case 18: effect = _input.ReadString(); break;
                case 19: magnet = _input.ReadBool(); break;
                case 20: collisionScaleModifier = _input.ReadFloat(); break;
                case 21: difficultyBonus = _input.ReadFloat(); break;
                case 22: scoreModifier = _input.ReadFloat(); break;
                case 23: zoom = _input.ReadBool(); break;
                // Same uint cast as lifeTimeType. An unnamed number is kept without complaint.
                case 24: missionTag = (MissionTagType) _input.ReadUint(); break;
                case 25: refreshDurationOnStack = _input.ReadBool(); break;
                case 26: cashModifier = _input.ReadFloat(); break;
                case 27: critical = _input.ReadBool(); break;
                case 28: sfxEvent = _input.ReadString(); break;
                case 29: xpModifier = _input.ReadFloat(); break;
                case 30: shields = _input.ReadInt(); break;
                case 31: extraShots = _input.ReadInt(); break;
                case 32: boostedExtraDuration = _input.ReadFloat(); break;
                case 33: durationBoost = _input.ReadBool(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Written unconditionally, so every buff record carries key 1 even with an empty id.
            _output.Write(1, id);
            if (damage != 0)
            {
                _output.Write(3, damage);
            }
            if (heal != 0)
            {
                _output.Write(4, heal);
            }
            if (damageBonus != 0)
            {
                _output.Write(5, damageBonus);
            }
            // Modifiers are compared with 1f and bonuses with 0f, matching their initializers. If
            // an initializer changed to 2 while this check stayed 1f, a value of 1 would be
            // omitted and read back as 2.
            if (damageModifier != 1f)
            {
                _output.Write(6, damageModifier);
            }
            if (speedBonus != 0f)
            {
                _output.Write(7, speedBonus);
            }
            if (speedModifer != 1f)
            {
                _output.Write(8, speedModifer);
            }
            if (fireRateModifier != 1f)
            {
                _output.Write(9, fireRateModifier);
            }
            if (difficultyModifier != 1f)
            {
                _output.Write(10, difficultyModifier);
            }
            // Booleans default to false, so only true is ever written.
            if (invulnerable)
            {
                _output.Write(11, invulnerable);
            }
            if (piercing)
            {
                _output.Write(12, piercing);
            }
            if (screenWipe)
            {
                _output.Write(13, screenWipe);
            }
            if (stacks != 0)
            {
                _output.Write(14, stacks);
            }
            // The enum is omitted when its numeric value is 0. This matches the Timed initializer
            // only while Timed has value 0.
            if (lifeTimeType != 0)
            {
                _output.Write(15, (uint) lifeTimeType);
            }
            if (duration != 0f)
            {
                _output.Write(16, duration);
            }
            // Default is one shot per barrel, so only other counts are written.
            if (shotCountModifier != 1)
            {
                _output.Write(17, shotCountModifier);
            }
            if (!string.IsNullOrEmpty(effect))
            {
                _output.Write(18, effect);
            }
            if (magnet)
            {
                _output.Write(19, magnet);
            }
            if (collisionScaleModifier != 1f)
            {
                _output.Write(20, collisionScaleModifier);
            }
            if (difficultyBonus != 0f)
            {
                _output.Write(21, difficultyBonus);
            }
            if (scoreModifier != 1f)
            {
                _output.Write(22, scoreModifier);
            }
            if (zoom)
            {
                _output.Write(23, zoom);
            }
            // Omitted when 0. This round-trips only while NA has value 0.
            if (missionTag != 0)
            {
                _output.Write(24, (uint) missionTag);
            }
            if (refreshDurationOnStack)
            {
                _output.Write(25, refreshDurationOnStack);
            }
            if (cashModifier != 1f)
            {
                _output.Write(26, cashModifier);
            }
            if (critical)
            {
                _output.Write(27, critical);
            }
            if (!string.IsNullOrEmpty(sfxEvent))
            {
                _output.Write(28, sfxEvent);
            }
            if (xpModifier != 1f)
            {
                _output.Write(29, xpModifier);
            }
            if (shields != 0)
            {
                _output.Write(30, shields);
            }
            if (extraShots != 0)
            {
                _output.Write(31, extraShots);
            }
            // boostedExtraDuration and durationBoost are written independently. durationBoost only
            // takes effect together with boostedExtraDuration.
            if (boostedExtraDuration != 0f)
            {
                _output.Write(32, boostedExtraDuration);
            }
            if (durationBoost)
            {
                _output.Write(33, durationBoost);
            }
        }
    }
}
