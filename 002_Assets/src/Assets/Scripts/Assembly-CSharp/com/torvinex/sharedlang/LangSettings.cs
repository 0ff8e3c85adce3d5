/*
 * Language settings item holding a list of baked text ids and a set of key/value strings. Only the
 * ids are serialized; bakedTexts resolves them to Translation objects on demand through the
 * language database's GetTranslationsList and caches the result.
 */
namespace pelvotro.sharedlang {
    using JsonFx.Json;
    using valvivex;

    public class LangSettings : ValvivexItem
    {
        public string[] bakedTexts_id = new string[0];
        public LangStrings[] translations = new LangStrings[0];
        /// <summary>
        /// Filled on the first bakedTexts read while it is null; ReadKey does not reset it.
        /// </summary>
        private Translation[] _bakedTexts;

        public LangSettings()
        {
        }

        public LangSettings(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 2:
                    this.bakedTexts_id = _input.ReadStrings();
                    break;

                case 5:
                    this.translations = (LangStrings[]) _input.ReadObjects(typeof(LangStrings));
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // bakedTexts_id is written with no null or empty check, so Write expects it to be
            // non-null.
            _output.Write(2, this.bakedTexts_id);
            if (this.translations != null)
            {
                _output.Write(5, this.translations);
            }
        }

        [JsonIgnore]
        public Translation[] bakedTexts
        {
            get
            {
                if (this._bakedTexts == null)
                {
                    this._bakedTexts = base.GetDb<LangConfig>().GetTranslationsList(this.bakedTexts_id);
                }
                return this._bakedTexts;
            }
            set
            {
                // Setting the property stores both the ids taken from each Translation and the
                // array itself, so ids and cache agree after a set.
                this.bakedTexts_id = base._GetListIds<Translation>(value, o => o.id);
                this._bakedTexts = value;
            }
        }
    }
}
