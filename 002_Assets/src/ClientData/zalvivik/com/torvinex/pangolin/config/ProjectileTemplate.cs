using System.ComponentModel;
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Flat message. Key 2 has no case, so a stored key 2 falls to Skip.
    /// </summary>
    public class ProjectileTemplate : ValvivexItem
    {
        public string id = string.Empty;
        [DefaultValue("")]
        public string prefab = string.Empty;
        [DefaultValue(0)]
        public int speed = 0;
        [DefaultValue(0)]
        public int damage = 0;
        [DefaultValue("")]
        public string onHitBuff_id = string.Empty;
        private BuffTemplate _onHitBuff;
        [DefaultValue(0f)]
        public float worldSize = 0f;
        [DefaultValueAttribute(0)]
        public int allowedHits = 0;

        public ProjectileTemplate() : base() { }

        public ProjectileTemplate(ValvivexRoot root) : base(root) { }

        [JsonIgnore]
        public BuffTemplate onHitBuff
        {
            // Resolves onHitBuff_id through the GameConfig buff lookup when the cache is stale. An
            // empty id is not written.
            get { if (_IsPropertyDirty(_onHitBuff, onHitBuff_id)) { _onHitBuff = GetDb<GameConfig>().GetBuffDatabaseById(onHitBuff_id); } return _onHitBuff; }
            set { onHitBuff_id = value != null ? value.id : string.Empty; _onHitBuff = value; }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch(_key)
            {
                case 1:
                    this.id = _input.ReadString ();
                    break;
                case 3:
                    this.prefab = _input.ReadString ();
                    break;
                case 4:
                    // speed, damage and allowedHits use plain ReadInt and Write, not the Z
                    // variants. Both sides must keep the same call.
                    this.speed = _input.ReadInt ();
                    break;
                case 5:
                    this.damage = _input.ReadInt ();
                    break;
                case 6:
                    this.onHitBuff_id = _input.ReadString ();
                    break;
                case 7:
                    this.worldSize = _input.ReadFloat ();
                    break;
                case 8:
                    this.allowedHits = _input.ReadInt ();
                    break;
                default:
                    _input.Skip ();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // id is written on every call, even when empty.
            _output.Write (1, this.id);
            if (!string.IsNullOrEmpty (this.prefab))
                _output.Write (3, this.prefab);
            // Zero values are omitted, and a reader keeps the 0 initialiser.
            if (this.speed != 0)
                _output.Write (4, this.speed);
            if (this.damage != 0)
                _output.Write (5, this.damage);
            if (!string.IsNullOrEmpty (this.onHitBuff_id))
                _output.Write (6, this.onHitBuff_id);
            // Compared exactly against 0f, so any non-zero float, however small, is written.
            if (this.worldSize != 0f)
                _output.Write (7, this.worldSize);
            if (this.allowedHits != 0)
                _output.Write (8, this.allowedHits);
        }
    }
}
