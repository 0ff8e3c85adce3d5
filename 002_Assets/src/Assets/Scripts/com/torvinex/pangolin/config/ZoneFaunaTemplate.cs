/*
 * Configures what a zone spawns: vehicle and obstacle spawn intervals, an initial obstacle-free
 * interval, a spawn mode, and four id lists for enemies, rivals, bosses and obstacle sequences.
 * ReadKey fills the scalars and the id arrays from keys 1 to 10. Write always emits the id and the
 * four arrays, and emits the rest only when off their defaults. The Enemies, Rivals, Bosses and
 * Obstacles properties turn an id array into resolved templates through a GameConfig list lookup
 * on first read. They keep that result until their setter replaces it.
 */
namespace pelvotro.pangolin.config
{
    using System;
    using System.ComponentModel;
    using JsonFx.Json;
    using valvivex;

    [Serializable]
    public class ZoneFaunaTemplate : ValvivexItem
    {
        public string id = string.Empty;
        [DefaultValue(0)]
        public int MinVehicleSpawnInterval;
        [DefaultValue(0)]
        public int MaxVehicleSpawnInterval;
        [DefaultValue(0)]
        public int ObstacleSpawnInterval;
        /// <summary>
        /// 0x2710 is the same 10000 declared in DefaultValue and in the Write guard. Only a value
        /// of exactly 10000 is omitted, so a missing key 10 reads back as 10000, while 0 is written
        /// explicitly.
        /// </summary>
        [DefaultValue(10000)]
        public int InitialNoObstacleInterval = 0x2710;
        /// <summary>
        /// The four id arrays are the persisted form of the properties below. Each starts empty and
        /// is replaced wholesale by ReadStrings.
        /// </summary>
        public string[] Enemies_id = new string[0];
        public string[] Rivals_id = new string[0];
        public string[] Bosses_id = new string[0];
        public string[] Obstacles_id = new string[0];
        /// <summary>
        /// There is no initializer, so the field starts at the enum's zero value. A missing key 9
        /// reads back as StandardLanes only if StandardLanes is that zero value.
        /// </summary>
        [DefaultValue(AISpawnMode.StandardLanes)]
        public AISpawnMode SpawnMode;
        /// <summary>
        /// The resolved arrays are caches; they are not serialized and are filled only by the
        /// property getters or setters.
        /// </summary>
        [NonSerialized]
        private VehicleTemplate[] _Enemies;
        [NonSerialized]
        private VehicleTemplate[] _Rivals;
        [NonSerialized]
        private VehicleTemplate[] _Bosses;
        [NonSerialized]
        private ObstacleSequenceTemplate[] _Obstacles;

        public ZoneFaunaTemplate()
        {
        }

        public ZoneFaunaTemplate(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter resolves only while _Enemies is null, unlike the single-reference properties
        /// in the other files here, which consult _IsPropertyDirty. After the first read, changing
        /// Enemies_id directly or through ReadKey leaves the cached array as it was; only the
        /// setter updates both.
        /// </summary>
        [JsonIgnore]
        public VehicleTemplate[] Enemies
        {
            get
            {
                if (this._Enemies == null)
                {
                    this._Enemies = base.GetDb<GameConfig>().GetNpcVehicleDatabaseList(this.Enemies_id);
                }
                return this._Enemies;
            }
            // _GetListIds maps each assigned template to its id with the given selector, so
            // Enemies_id follows the new array and is what Write persists.
            set
            {
                this.Enemies_id = base._GetListIds<VehicleTemplate>(value, o => o.id);
                this._Enemies = value;
            }
        }

        [JsonIgnore]
        public VehicleTemplate[] Rivals
        {
            // Same caching rule as Enemies, resolved through the rival vehicle list lookup from
            // Rivals_id.
            get
            {
                if (this._Rivals == null)
                {
                    this._Rivals = base.GetDb<GameConfig>().GetRivalVehicleDatabaseList(this.Rivals_id);
                }
                return this._Rivals;
            }
            set
            {
                this.Rivals_id = base._GetListIds<VehicleTemplate>(value, o => o.id);
                this._Rivals = value;
            }
        }

        [JsonIgnore]
        public VehicleTemplate[] Bosses
        {
            // Same caching rule as Enemies, resolved through the boss vehicle list lookup from
            // Bosses_id.
            get
            {
                if (this._Bosses == null)
                {
                    this._Bosses = base.GetDb<GameConfig>().GetBossVehicleDatabaseList(this.Bosses_id);
                }
                return this._Bosses;
            }
            set
            {
                this.Bosses_id = base._GetListIds<VehicleTemplate>(value, o => o.id);
                this._Bosses = value;
            }
        }

        [JsonIgnore]
        public ObstacleSequenceTemplate[] Obstacles
        {
            // Same caching rule as Enemies, but the lookup returns obstacle sequence templates
            // from Obstacles_id.
            get
            {
                if (this._Obstacles == null)
                {
                    this._Obstacles = base.GetDb<GameConfig>().GetObstacleSequenceDatabaseList(this.Obstacles_id);
                }
                return this._Obstacles;
            }
            set
            {
                this.Obstacles_id = base._GetListIds<ObstacleSequenceTemplate>(value, o => o.id);
                this._Obstacles = value;
            }
        }

        /// <summary>
        /// Keys 5 to 8 replace their whole id array rather than appending to it. Unknown keys are
        /// consumed by Skip so the following key is read in place.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id =  _input.ReadString();
                    return;
                case 2:
                    this.MinVehicleSpawnInterval =  _input.ReadInt();
                    return;
                case 3:
                    this.MaxVehicleSpawnInterval =  _input.ReadInt();
                    return;
                case 4:
                    this.ObstacleSpawnInterval =  _input.ReadInt();
                    return;
                case 5:
                    this.Enemies_id =  _input.ReadStrings();
                    return;
                case 6:
                    this.Rivals_id =  _input.ReadStrings();
                    return;
                case 7:
                    this.Bosses_id =  _input.ReadStrings();
                    return;
                case 8:
                    this.Obstacles_id =  _input.ReadStrings();
                    return;
                case 9:
                    this.SpawnMode = (AISpawnMode) _input.ReadUint();
                    return;
                case 10:
                    this.InitialNoObstacleInterval =  _input.ReadInt();
                    return;
            }
            _input.Skip();
        }

        /// <summary>
        /// Unlike the scalar fields, the four id arrays have no guard and are passed to the output
        /// on every call, whatever their length.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.id);
            if (this.MinVehicleSpawnInterval != 0)
            {
                _output.Write(2, this.MinVehicleSpawnInterval);
            }
            if (this.MaxVehicleSpawnInterval != 0)
            {
                _output.Write(3, this.MaxVehicleSpawnInterval);
            }
            if (this.ObstacleSpawnInterval != 0)
            {
                _output.Write(4, this.ObstacleSpawnInterval);
            }
            _output.Write(5, this.Enemies_id);
            _output.Write(6, this.Rivals_id);
            _output.Write(7, this.Bosses_id);
            _output.Write(8, this.Obstacles_id);
            // Only spawn modes other than StandardLanes are written, as an unsigned number under
            // key 9.
            if (this.SpawnMode != AISpawnMode.StandardLanes)
            {
                _output.Write(9, (uint) this.SpawnMode);
            }
            if (this.InitialNoObstacleInterval != 0x2710)
            {
                _output.Write(10, this.InitialNoObstacleInterval);
            }
        }
    }
}
