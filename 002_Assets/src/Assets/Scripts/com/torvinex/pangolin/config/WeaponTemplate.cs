/*
 * Describes a weapon: its id, type, sound event name, firing and reload figures, shot count and
 * spacing, base damage, prefab, an optional nested color template and a projectile held by id.
 * ReadKey fills these from keys 1 to 16 and key 50 and skips all others. Write always emits the id
 * and emits the rest only when they differ from their defaults. The projectile property resolves
 * projectile_id lazily from GameConfig.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using JsonFx.Json;
    using valvivex;

    [Serializable]
    public class WeaponTemplate : ValvivexItem
    {
        public string id = string.Empty;
        [DefaultValue(WeaponType.Projectile)]
        public WeaponType type = WeaponType.Projectile;
        /// <summary>
        /// Write compares against the literal "Shoot". The default is never stored and a missing
        /// key 15 keeps this initializer, while an empty string differs and is written.
        /// </summary>
        [DefaultValue("Shoot")]
        public string SFXEvent = "Shoot";
        [DefaultValue(0f)]
        public float rateOfFire;
        [DefaultValue(0)]
        public int numShots;
        [DefaultValue(0f)]
        public float shotSpacing;
        [DefaultValue(0f)]
        public float levelModifier;
        [DefaultValue(0f)]
        public float reloadTime;
        [DefaultValue(0)]
        public int ammoCount;
        [DefaultValue(0f)]
        public float baseDamage;
        [DefaultValue("")]
        public string prefab = string.Empty;
        /// <summary>
        /// Null means no colors. It is read as a single nested object under key 50 and written only
        /// when set.
        /// </summary>
        [DefaultValue((object) null)]
        public ColorTemplate Colors;
        [NonSerialized]
        private ProjectileTemplate _projectile;
        [DefaultValue("")]
        public string projectile_id = string.Empty;

        public WeaponTemplate()
        {
        }

        public WeaponTemplate(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter re-resolves from the GameConfig projectile database when _IsPropertyDirty
        /// returns true for the cache and projectile_id. The setter stores the id, or an empty one
        /// for null.
        /// </summary>
        [JsonIgnore]
        public ProjectileTemplate projectile
        {
            get
            {
                if (this._IsPropertyDirty(this._projectile, this.projectile_id))
                {
                    this._projectile = base.GetDb<GameConfig>().GetProjectileDatabaseById(this.projectile_id);
                }
                return this._projectile;
            }
            set
            {
                this.projectile_id = (value != null) ? value.id : string.Empty;
                this._projectile = value;
            }
        }

        /// <summary>
        /// Keys 2, 3, 4 and 7 have no case and are skipped along with any other unknown key. Each
        /// case returns immediately, so only unmatched keys reach Skip.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id =  _input.ReadString();
                    return;

                case 5:
                    this.rateOfFire =  _input.ReadFloat();
                    return;

                case 6:
                    this.numShots =  _input.ReadInt();
                    return;

                case 8:
                    this.shotSpacing =  _input.ReadFloat();
                    return;

                case 9:
                    this.prefab =  _input.ReadString();
                    return;

                case 10:
                    this.projectile_id =  _input.ReadString();
                    return;

                case 11:
                    this.levelModifier =  _input.ReadFloat();
                    return;

                case 12:
                    this.reloadTime =  _input.ReadFloat();
                    return;

                case 13:
                    this.ammoCount =  _input.ReadInt();
                    return;

                case 14:
                    this.baseDamage =  _input.ReadFloat();
                    return;

                case 15:
                    this.SFXEvent =  _input.ReadString();
                    return;

                case 0x10:
                    this.type = (WeaponType) _input.ReadUint();
                    return;

                case 50:
                    this.Colors = (ColorTemplate) _input.ReadObject(typeof(ColorTemplate));
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            // The id is the only field written unconditionally.
            _output.Write(1, this.id);
            if (this.rateOfFire != 0f)
            {
                _output.Write(5, this.rateOfFire);
            }
            if (this.numShots != 0)
            {
                _output.Write(6, this.numShots);
            }
            if (this.shotSpacing != 0f)
            {
                _output.Write(8, this.shotSpacing);
            }
            if (!string.IsNullOrEmpty(this.prefab))
            {
                _output.Write(9, this.prefab);
            }
            if (!string.IsNullOrEmpty(this.projectile_id))
            {
                _output.Write(10, this.projectile_id);
            }
            if (this.levelModifier != 0f)
            {
                _output.Write(11, this.levelModifier);
            }
            if (this.reloadTime != 0f)
            {
                _output.Write(12, this.reloadTime);
            }
            if (this.ammoCount != 0)
            {
                _output.Write(13, this.ammoCount);
            }
            if (this.baseDamage != 0f)
            {
                _output.Write(14, this.baseDamage);
            }
            // This is an ordinary string comparison with the default, so a sound event set back to
            // "Shoot" is omitted again.
            if (this.SFXEvent != "Shoot")
            {
                _output.Write(15, this.SFXEvent);
            }
            if (this.type != WeaponType.Projectile)
            {
                _output.Write(0x10, (uint) this.type);
            }
            // Colors is the one nested single object in this record, and it is written only when
            // not null.
            if (this.Colors != null)
            {
                _output.Write(50, (ValvivexItem) this.Colors, true);
            }
        }
    }
}
