/*
 * Describes one weapon hardpoint: an aim angle, placement and distance offsets, launch and
 * targeting modes, two flags, a launch delay and a weapon progression held by id. ReadKey assigns
 * one field per decoded key and skips any key it does not know. Write emits each field only when
 * it differs from its default, in ascending key order. The weaponProgression property resolves the
 * stored id to a template from GameConfig when read and caches it.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using JsonFx.Json;
    using valvivex;

    [Serializable]
    public class WeaponHardpointItem : ValvivexItem
    {
        [DefaultValue(0.0f)]
        public float aimAngle;
        [NonSerialized]
        private WeaponProgressionTemplate _weaponProgression;
        [DefaultValue(0.0f)]
        public float positionOffset;
        [DefaultValue(0.0f)]
        public float distanceOffset;
        /// <summary>
        /// The initializer matches the Write guard, so None is never stored and a missing key 6
        /// reads back as None.
        /// </summary>
        [DefaultValue(UpgradeType.None)]
        public UpgradeType upgradeRef = UpgradeType.None;
        /// <summary>
        /// There is no initializer, so the field starts at the enum's zero value. A missing key 7
        /// reads back as Fixed only if Fixed is that zero value. The same holds for targetType with
        /// key 10.
        /// </summary>
        [DefaultValue(LaunchType.Fixed)]
        public LaunchType launchType;
        [DefaultValue(0.0f)]
        public float targetOffset;
        /// <summary>
        /// The default is 1, not 0. Only a multiplier other than exactly 1f is written under key 9,
        /// and without that key the initializer stays.
        /// </summary>
        [DefaultValue((float) 1f)]
        public float targetMultiplier = 1f;
        [DefaultValue(TargetType.Fixed)]
        public TargetType targetType;
        [DefaultValue(false)]
        public bool affectedByBuffs;
        [DefaultValue(0.0f)]
        public float launchDelay;
        [DefaultValue(false)]
        public bool rotateParent;
        [DefaultValue("")]
        public string weaponProgression_id = string.Empty;

        public WeaponHardpointItem()
        {
        }

        public WeaponHardpointItem(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter re-resolves through the GameConfig weapon progression database when
        /// _IsPropertyDirty returns true for the cache and id, and otherwise returns the cache. The
        /// setter keeps weaponProgression_id in step, using an empty id for null.
        /// </summary>
        [JsonIgnore]
        public WeaponProgressionTemplate weaponProgression
        {
            get
            {
                if (this._IsPropertyDirty((object) this._weaponProgression, this.weaponProgression_id))
                {
                    this._weaponProgression = base.GetDb<GameConfig>().GetWeaponProgressionDatabaseById(this.weaponProgression_id);
                }
                return this._weaponProgression;
            }
            set
            {
                this.weaponProgression_id = (value != null) ? value.id : string.Empty;
                this._weaponProgression = value;
            }
        }

        /// <summary>
        /// Keys run from 1 to 13 with no case for 2, so a key 2 in the stream is skipped, and Write
        /// never emits one.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.aimAngle =  _input.ReadFloat();
                    return;
                case 3:
                    this.weaponProgression_id =  _input.ReadString();
                    return;
                case 4:
                    this.positionOffset =  _input.ReadFloat();
                    return;
                case 5:
                    this.distanceOffset =  _input.ReadFloat();
                    return;
                case 6:
                    // Enum fields arrive as unsigned numbers and are cast without a range check.
                    this.upgradeRef = (UpgradeType)_input.ReadUint();
                    return;
                case 7:
                    this.launchType = (LaunchType)_input.ReadUint();
                    return;
                case 8:
                    this.targetOffset =  _input.ReadFloat();
                    return;
                case 9:
                    this.targetMultiplier =  _input.ReadFloat();
                    return;
                case 10:
                    this.targetType = (TargetType)_input.ReadUint();
                    return;
                case 11:
                    this.affectedByBuffs =  _input.ReadBool();
                    return;
                case 12:
                    this.launchDelay =  _input.ReadFloat();
                    return;
                case 13:
                    this.rotateParent =  _input.ReadBool();
                    return;
            }
            _input.Skip();
        }

        /// <summary>
        /// No key is written unconditionally. A hardpoint with every field at its default writes
        /// nothing, and reading it back yields the values of a freshly constructed item.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (this.aimAngle != 0f)
            {
                _output.Write(1, this.aimAngle);
            }
            if (!string.IsNullOrEmpty(this.weaponProgression_id))
            {
                _output.Write(3, this.weaponProgression_id);
            }
            if (this.positionOffset != 0f)
            {
                _output.Write(4, this.positionOffset);
            }
            if (this.distanceOffset != 0f)
            {
                _output.Write(5, this.distanceOffset);
            }
            if (this.upgradeRef != UpgradeType.None)
            {
                _output.Write(6, (uint) this.upgradeRef);
            }
            if (this.launchType != LaunchType.Fixed)
            {
                _output.Write(7, (uint) this.launchType);
            }
            if (this.targetOffset != 0f)
            {
                _output.Write(8, this.targetOffset);
            }
            if (this.targetMultiplier != 1f)
            {
                _output.Write(9, this.targetMultiplier);
            }
            if (this.targetType != TargetType.Fixed)
            {
                _output.Write(10, (uint) this.targetType);
            }
            if (this.affectedByBuffs)
            {
                _output.Write(11, this.affectedByBuffs);
            }
            if (this.launchDelay != 0f)
            {
                _output.Write(12, this.launchDelay);
            }
            if (this.rotateParent)
            {
                _output.Write(13, this.rotateParent);
            }
        }
    }
}
