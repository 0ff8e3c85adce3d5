namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    /// <summary>
    /// Configurations for Alliance
    /// </summary>

    public class AllianceConfig : ValvivexItem
    {
        /// <summary>
        /// How much it will cost to create an alliance
        /// </summary>
        [DefaultValue(null)]
        public Resource createAllianceCost;

        /// <summary>
        /// The minimum time in seconds which must pass before requesting new alliance data from the server
        /// </summary>
        [DefaultValue(300)]
        public uint allianceCacheMinimumRefresh = 300;
        /// <summary>
        /// The maximum age of the cache, after this time the cache is deleted and empty results are sent to the browser
        /// </summary>
        [DefaultValue(86400)]
        public uint allianceCacheMaximumAge = 86400;
        /// <summary>
        /// The minimum player level required to create or search for alliances
        /// </summary>
        [DefaultValue(0)]
        public uint allianceMinimumLevel = 0;
        // Empty protobuf constructor
        public AllianceConfig() { }

        // Unity constructor
        public AllianceConfig(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            // A key missing from the stream leaves that field at its initializer. Unknown keys are
            // skipped, so data carrying extra keys still loads.
            switch (_key)
            {
                // createAllianceCost stays null when key 1 is absent.
                case 1: createAllianceCost = (Resource)_input.ReadObject(typeof(Resource)); break;
                case 2: allianceCacheMinimumRefresh = _input.ReadUint(); break;
                case 3: allianceCacheMaximumAge = _input.ReadUint(); break;
                case 4: allianceMinimumLevel = _input.ReadUint(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Each field is written only when it differs from its initializer. The literals
            // checked here (null, 300, 86400, 0) must match the initializers above, or a value
            // equal to the check is dropped and reads back as something else.
            if (createAllianceCost != null)
            {
                _output.Write(1, createAllianceCost);
            }
            if (allianceCacheMinimumRefresh != 300)
            {
                _output.Write(2, allianceCacheMinimumRefresh);
            }
            if (allianceCacheMaximumAge != 86400)
            {
                _output.Write(3, allianceCacheMaximumAge);
            }
            if (allianceMinimumLevel != 0)
            {
                _output.Write(4, allianceMinimumLevel);
            }
        }
    }
}
