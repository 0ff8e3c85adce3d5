namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;
    using pelvotro.alliances.model;

    /// <summary>
    /// Configurations for Alliance recommendations
    /// </summary>

    public class AllianceRecommendationsConfig : ValvivexItem
    {

        /// <summary>
        /// The maximum number of recommended alliances to include per bracket
        /// </summary>
        [DefaultValue(5)]
        public uint resultsPerBracket = 5;

        /// <summary>
        /// The number of members each alliance should contain
        /// </summary>
        public IntRange[] numberOfMembersBrackets = new IntRange[0];

        /// <summary>
        /// Types of alliances to provide recommendations for
        /// </summary>
        public AllianceType[] allianceTypes = new AllianceType[0];
        // Empty protobuf constructor
        public AllianceRecommendationsConfig() { }

        // Unity constructor
        public AllianceRecommendationsConfig(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            // Key 1 is not handled and falls through to Skip, like any unknown key.
            switch (_key)
            {
                // The 5 checked in Write must match this field's initializer, or a round trip
                // changes the value.
                case 2: resultsPerBracket = _input.ReadUint(); break;
                case 3: numberOfMembersBrackets = (IntRange[])_input.ReadObjects(typeof(IntRange)); break;
                // Types arrive as raw uints and are cast one by one. The loop runs backwards but
                // assigns by index, so the order matches the stream.
                case 4:
                    var _items = (uint[])_input.ReadUints();
                    allianceTypes = new AllianceType[_items.Length];
                    for (var _i1 = allianceTypes.Length - 1; _i1 >= 0; _i1--) {
                        allianceTypes[_i1] = (AllianceType) _items[_i1];
                    }
                    break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            if (resultsPerBracket != 5)
            {
                _output.Write(2, resultsPerBracket);
            }
            if (numberOfMembersBrackets != null)
            {
                _output.Write(3, numberOfMembersBrackets);
            }
            // Each type is written as its own key-4 uint entry. An empty array writes nothing, and
            // a missing key leaves the empty initializer in place.
            if (allianceTypes != null)
            {
                for (int _i1 = 0, _i2 = allianceTypes.Length; _i1 < _i2; _i1++)
                {
                    _output.Write(4, (uint) allianceTypes[_i1]);
                }
            }
        }
    }
}
