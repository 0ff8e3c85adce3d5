/*
 * Pairs a delay with a link to an obstacle sequence. Only the sequence id is read and written; the
 * sequence object is looked up from GameConfig on demand.
 */
namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;
    using JsonFx.Json;

    public class BossObstacleItem : ValvivexItem
    {
        [DefaultValue(0f)]
        public float delay = 0f;
        private ObstacleSequenceTemplate _obstacleSequence;
        [DefaultValue("")]
        public string obstacleSequence_id = string.Empty;
        // Empty protobuf constructor
        public BossObstacleItem() { }

        // Unity constructor
        public BossObstacleItem(ValvivexRoot root) : base(root) { }

        /// <summary>
        /// JsonIgnore keeps the resolved object out of JSON; obstacleSequence_id carries the link.
        /// </summary>
        [JsonIgnore]

        /// <summary>
        /// Linked node (see <seealso cref="Viz.ValvivexItem.GetDb{ConfigType}"/>).
        /// </summary>
        public ObstacleSequenceTemplate obstacleSequence {
            get {
                // The cached object is fetched again by id only when _IsPropertyDirty flags it, so
                // repeated reads with an unchanged id reuse the same object.
                if (_IsPropertyDirty(_obstacleSequence, obstacleSequence_id))
                {
                    _obstacleSequence = GetDb<GameConfig>().GetObstacleSequenceDatabaseById(obstacleSequence_id);
                }
                return _obstacleSequence;
            }
            set {
                // Assigning null clears the id to string.Empty, which Write then omits. A non-null
                // value stores its id, so the link survives a write and a read.
                obstacleSequence_id = value != null ? value.id : string.Empty;
                _obstacleSequence = value;
            }
        }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                case 1: delay = _input.ReadFloat(); break;
                case 2: obstacleSequence_id = _input.ReadString(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            if (delay != 0f)
            {
                _output.Write(1, delay);
            }
            if (!string.IsNullOrEmpty(obstacleSequence_id))
            {
                _output.Write(2, obstacleSequence_id);
            }
        }
    }
}
