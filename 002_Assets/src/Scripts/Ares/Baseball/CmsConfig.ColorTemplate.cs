namespace pelvotro.pangolin.config
{
    using valvivex;
    using System.ComponentModel;

    /// <summary>
    /// Paint definition. Colours are stored as strings, and an empty string means unset.
    /// </summary>
    public class ColorTemplate : ValvivexItem
    {
        [DefaultValue("")]
        public string name = string.Empty;

        [DefaultValue(null)]
        public Resource UnlockCost = null;

        /// <summary>
        /// Adjusts the Fresnel emissive component of the paint.
        /// </summary>
        [DefaultValue(1f)]
        public float Brightness = 1f;

        /// <summary>
        /// Overall color of the paint. This is the primary color.
        /// </summary>
        [DefaultValue("")]
        public string Livery = string.Empty;

        /// <summary>
        /// Specular color. This does not create a reflective effect, but adjusts the concavity of the lighting.
        /// </summary>
        [DefaultValue("")]
        public string Specular = string.Empty;

        /// <summary>
        /// Bottom 50% random color in a gradient.
        /// </summary>
        [DefaultValue("")]
        public string ColorA = string.Empty;

        /// <summary>
        /// Middle 33% random color in a gradient.
        /// </summary>
        [DefaultValue("")]
        public string ColorB = string.Empty;

        /// <summary>
        /// Top 17% random color in a gradient.
        /// </summary>
        [DefaultValue("")]
        public string ColorC = string.Empty;
        // Empty protobuf constructor
        public ColorTemplate() { }

        // Unity constructor
        public ColorTemplate(ValvivexRoot root) : base(root) { }

        // Read a single key from the ProtoInput stream
        protected override void ReadKey(int _key, ProtoInput _input)
        {

            // Keys 1 and 4 to 6 are not handled and are skipped.
            switch (_key)
            {
                case 2: name = _input.ReadString(); break;
                // UnlockCost stays null when absent, and a null UnlockCost is not written.
                case 3: UnlockCost = (Resource)_input.ReadObject(typeof(Resource)); break;
                // Default 1, so Brightness is written only when it differs from 1.
                case 7: Brightness = _input.ReadFloat(); break;
                case 8: Livery = _input.ReadString(); break;
                case 9: Specular = _input.ReadString(); break;
                // ColorA, ColorB and ColorC cover 50%, 33% and 17% of the gradient, which together
                // make 100%.
                case 10: ColorA = _input.ReadString(); break;
                case 11: ColorB = _input.ReadString(); break;
                case 12: ColorC = _input.ReadString(); break;
                default: _input.Skip(); break;
            }
        }

        // Write all our members to the ProtoOutput stream
        public override void Write(ProtoOutput _output)
        {
            // Empty and null strings are omitted on write and read back as string.Empty.
            if (!string.IsNullOrEmpty(name))
            {
                _output.Write(2, name);
            }
            if (UnlockCost != null)
            {
                _output.Write(3, UnlockCost);
            }
            if (Brightness != 1f)
            {
                _output.Write(7, Brightness);
            }
            if (!string.IsNullOrEmpty(Livery))
            {
                _output.Write(8, Livery);
            }
            if (!string.IsNullOrEmpty(Specular))
            {
                _output.Write(9, Specular);
            }
            if (!string.IsNullOrEmpty(ColorA))
            {
                _output.Write(10, ColorA);
            }
            if (!string.IsNullOrEmpty(ColorB))
            {
                _output.Write(11, ColorB);
            }
            if (!string.IsNullOrEmpty(ColorC))
            {
                _output.Write(12, ColorC);
            }
        }
    }
}
