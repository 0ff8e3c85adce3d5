/*
 * Stores a minimum and a maximum aspect ratio as floats under keys 1 and 2.
 */
namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    public class AspectRatioMatcher : ValvivexItem
    {
        [DefaultValue(1000f)]
        public float minimumAspectRatio = 1000f;

        [DefaultValue(0.0001f)]
        public float maximumAspectRatio = 0.0001f;
        // Empty protobuf constructor
        public AspectRatioMatcher() { }

        // Unity constructor
        public AspectRatioMatcher(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            switch (_key)
            {
                case 1: minimumAspectRatio = _input.ReadFloat(); break;
                case 2: maximumAspectRatio = _input.ReadFloat(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Each bound is written only when it differs exactly from its field initializer, 1000f
            // or 0.0001f. An instance built by either constructor that reads no key 1 or 2 keeps
            // those initial values, so an omitted key round-trips.
            if (minimumAspectRatio != 1000f)
            {
                _output.Write(1, minimumAspectRatio);
            }
            if (maximumAspectRatio != 0.0001f)
            {
                _output.Write(2, maximumAspectRatio);
            }
        }
    }
}
