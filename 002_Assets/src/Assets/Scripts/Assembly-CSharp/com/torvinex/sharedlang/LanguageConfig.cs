/*
 * Describes one language as a protocol item keyed 1 to 6: its id, native name, default culture, an
 * enabled flag and Transifex export settings. LangConfig indexes these by id for lookups and for
 * the selected language.
 */
namespace pelvotro.sharedlang {
    using valvivex;
    using System.ComponentModel;

    public class LanguageConfig : ValvivexItem
    {
        [DefaultValue(false)]
        public bool enabled;
        [DefaultValue(false)]
        public bool exportToTransifex;
        /// <summary>
        /// id has no DefaultValue and is the lookup key used by LangConfig.GetLanguageById; Write
        /// always emits it.
        /// </summary>
        public string id = string.Empty;
        [DefaultValue("")]
        public string nativeName = string.Empty;
        [DefaultValue("")]
        public string defaultCulture = string.Empty;
        [DefaultValue("")]
        public string transifexId = string.Empty;

        public LanguageConfig()
        {
        }

        public LanguageConfig(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id = _input.ReadString();
                    break;

                case 2:
                    this.nativeName = _input.ReadString();
                    break;

                case 3:
                    this.enabled = _input.ReadBool();
                    break;

                case 4:
                    this.defaultCulture = _input.ReadString();
                    break;

                case 5:
                    this.exportToTransifex = _input.ReadBool();
                    break;

                case 6:
                    this.transifexId = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Booleans are written only when true and strings only when non-empty, so after a round
        /// trip a false flag or empty string comes back as the field's default.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.id);
            if (!string.IsNullOrEmpty(this.nativeName))
            {
                _output.Write(2, this.nativeName);
            }
            if (this.enabled)
            {
                _output.Write(3, this.enabled);
            }
            if (!string.IsNullOrEmpty(this.defaultCulture))
            {
                _output.Write(4, this.defaultCulture);
            }
            if (this.exportToTransifex)
            {
                _output.Write(5, this.exportToTransifex);
            }
            if (!string.IsNullOrEmpty(this.transifexId))
            {
                _output.Write(6, this.transifexId);
            }
        }
    }
}
