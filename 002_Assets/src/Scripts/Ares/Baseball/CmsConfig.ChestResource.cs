namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class ChestResource : ValvivexItem
    {
        /// <summary>
        /// id has no DefaultValue and is always written under key 1.
        /// </summary>
        public string id = string.Empty;

        /// <summary>
        /// This is the reward that the user will get if this particular chest resource is selected
        /// </summary>
        [DefaultValue(null)]
        public Resource Reward = null;

        /// <summary>
        /// Weighting is used to make this more or less random - with a higher weighing being more likely to be selected
        /// </summary>
        [DefaultValue(0f)]
        public float Weighting = 0f;
        // Empty protobuf constructor
        public ChestResource() { }

        // Unity constructor
        public ChestResource(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                case 1: id = _input.ReadString(); break;
                // Reward stays null when key 2 is absent, and a null Reward is not written.
                case 2: Reward = (Resource)_input.ReadObject(typeof(Resource)); break;
                // Weights are relative, so a higher weight makes an entry more likely. 0 is the
                // default, so an unweighted entry is omitted on write.
                case 3: Weighting = _input.ReadFloat(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, id);
            if (Reward != null)
            {
                _output.Write(2, Reward);
            }
            if (Weighting != 0f)
            {
                _output.Write(3, Weighting);
            }
        }
    }
}
