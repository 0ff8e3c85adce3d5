/*
 * One translatable text, serialized under keys 1 to 3: an id, its per-language LangStrings entries
 * and a doNotTranlate flag. LangConfig looks these up by id.
 */
namespace pelvotro.sharedlang {
    using valvivex;
    using System.ComponentModel;

    public class Translation : ValvivexItem
    {
        [DefaultValue(false)]
        public bool doNotTranlate;
        public string id = string.Empty;
        public LangStrings[] translations = new LangStrings[0];

        public Translation()
        {
        }

        public Translation(ValvivexRoot root) : base(root)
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
                    this.translations = (LangStrings[]) _input.ReadObjects(typeof(LangStrings));
                    break;

                case 3:
                    this.doNotTranlate = _input.ReadBool();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// id is always written, translations whenever the array is non-null (even when empty), and
        /// doNotTranlate only when true.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.id);
            if (this.translations != null)
            {
                _output.Write(2, this.translations);
            }
            if (this.doNotTranlate)
            {
                _output.Write(3, this.doNotTranlate);
            }
        }
    }
}
