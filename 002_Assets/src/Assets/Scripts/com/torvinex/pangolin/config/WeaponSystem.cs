/*
 * Describes a weapon mount: a mount position and distance, the hardpoints attached to it, and an
 * on-hit buff held by id. ReadKey and Write map these to keys 1 to 4. The hardpoints are nested as
 * a list of WeaponHardpointItem objects. The buff is resolved from the GameConfig buff database
 * through the onHitBuff property and cached between reads.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using JsonFx.Json;
    using valvivex;

    [Serializable]
    public class WeaponSystem : ValvivexItem
    {
        /// <summary>
        /// Starts empty rather than null. Key 3 replaces the whole array with the decoded list.
        /// </summary>
        public WeaponHardpointItem[] weaponHardpoints = new WeaponHardpointItem[0];
        [DefaultValue(0f)]
        public float MountPosition;
        [DefaultValue(0f)]
        public float MountDistance;
        [NonSerialized]
        private BuffTemplate _onHitBuff;
        [DefaultValue("")]
        public string onHitBuff_id = string.Empty;

        public WeaponSystem()
        {
        }

        public WeaponSystem(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter re-resolves through GetBuffDatabaseById when _IsPropertyDirty returns true
        /// for the cache and onHitBuff_id. The setter writes the id back, or an empty one for null,
        /// so key 4 is then omitted.
        /// </summary>
        [JsonIgnore]
        public BuffTemplate onHitBuff
        {
            get
            {
                if (this._IsPropertyDirty((object) this._onHitBuff, this.onHitBuff_id))
                {
                    this._onHitBuff = base.GetDb<GameConfig>().GetBuffDatabaseById(this.onHitBuff_id);
                }
                return this._onHitBuff;
            }
            set
            {
                this.onHitBuff_id = (value != null) ? value.id : string.Empty;
                this._onHitBuff = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.MountPosition =  _input.ReadFloat();
                    return;

                case 2:
                    this.MountDistance =  _input.ReadFloat();
                    return;

                case 3:
                    this.weaponHardpoints =  (WeaponHardpointItem[]) _input.ReadObjects(typeof(WeaponHardpointItem));
                    return;

                case 4:
                    this.onHitBuff_id =  _input.ReadString();
                    return;
            }
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
            // Zero is the default for both mount values, so a mount at exactly 0 writes no key and
            // reads back as 0.
            if (this.MountPosition != 0f)
            {
                _output.Write(1, this.MountPosition);
            }
            if (this.MountDistance != 0f)
            {
                _output.Write(2, this.MountDistance);
            }
            // The array is written whenever it is not null, including when it has no hardpoints.
            if (this.weaponHardpoints != null)
            {
                _output.Write(3, this.weaponHardpoints);
            }
            if (!string.IsNullOrEmpty(this.onHitBuff_id))
            {
                _output.Write(4, this.onHitBuff_id);
            }
        }
    }
}
