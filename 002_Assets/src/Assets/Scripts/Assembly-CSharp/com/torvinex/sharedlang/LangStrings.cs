/*
 * A key/value string pair stored as protocol fields 1 and 2, used by Translation and LangSettings
 * for their string lists.
 */
namespace pelvotro.sharedlang {
    using valvivex;
    using System.ComponentModel;

    public class LangStrings : ValvivexItem
    {
        [DefaultValue("")]
        public string key = string.Empty;
        [DefaultValue("")]
        public string value = string.Empty;

        public LangStrings()
        {
        }

        public LangStrings(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.key = _input.ReadString();
                    break;

                case 2:
                    this.value = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Either string is left out when null or empty and then keeps its empty-string initializer
        /// on read; keys other than 1 and 2 are skipped.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(this.key))
            {
                _output.Write(1, this.key);
            }
            if (!string.IsNullOrEmpty(this.value))
            {
                _output.Write(2, this.value);
            }
        }
    }
}
