/*
 * Holds one level of a weapon progression as a single weapon id and resolves it to a
 * WeaponTemplate from GameConfig when the weapon property is read. Key 2 is the only key read or
 * written; every other key is skipped.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using JsonFx.Json;
    using valvivex;

    [Serializable]
    public class WeaponProgressionItem : ValvivexItem
    {
        [NonSerialized]
        private WeaponTemplate _weapon;
        [DefaultValue("")]
        public string weapon_id = string.Empty;

        public WeaponProgressionItem()
        {
        }

        public WeaponProgressionItem(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter re-resolves by weapon_id when _IsPropertyDirty returns true. The setter
        /// stores the new template's id, or an empty id for null, so an unset level writes nothing.
        /// </summary>
        [JsonIgnore]
        public WeaponTemplate weapon
        {
            get
            {
                if (this._IsPropertyDirty((object) this._weapon, this.weapon_id))
                {
                    this._weapon = base.GetDb<GameConfig>().GetWeaponDatabaseById(this.weapon_id);
                }
                return this._weapon;
            }
            set
            {
                this.weapon_id = (value != null) ? value.id : string.Empty;
                this._weapon = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 2:
                    this.weapon_id =  _input.ReadString();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            // An empty or null id is left out, so a level with no weapon produces no keys at all.
            if (!string.IsNullOrEmpty(this.weapon_id))
            {
                _output.Write(2, this.weapon_id);
            }
        }
    }
}
