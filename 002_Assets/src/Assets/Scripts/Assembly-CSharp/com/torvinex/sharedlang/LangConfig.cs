/*
 * Language database holding translations, language definitions, a selected language id, client
 * version bounds and settings, loaded from and written to numbered protocol fields. Lookups by id
 * go through two lazily built caches, one per array, and a cache is rebuilt whenever IsValidFor
 * reports it is not valid for the current array, so arrays replaced by ReadKey are handled on the
 * next lookup. The list helpers call the single-id lookups for each id and keep the input order.
 * selectedLanguage resolves selectedLanguage_id through the language lookup on the database
 * returned by GetDb<LangConfig>().
 */
namespace pelvotro.sharedlang {
    using JsonFx.Json;
    using valvivex;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class LangConfig : ValvivexDatabase
    {
        [DefaultValue((object) null)]
        public LangSettings settings;
        public Translation[] translations = new Translation[0];
        public LanguageConfig[] languages = new LanguageConfig[0];
        [DefaultValue("")]
        public string version = string.Empty;
        [DefaultValue("")]
        public string selectedLanguage_id = string.Empty;
        [DefaultValue("")]
        public string minimumClientVersion = string.Empty;
        [DefaultValue("")]
        public string maximumClientVersion = string.Empty;
        /// <summary>
        /// Id caches built on first lookup; Write does not emit them.
        /// </summary>
        private ArrayByIdCache translationsById;
        private ArrayByIdCache languagesById;
        /// <summary>
        /// Cached result of selectedLanguage, kept alongside selectedLanguage_id, which is the
        /// serialized form.
        /// </summary>
        private LanguageConfig _selectedLanguage;

        public LanguageConfig GetLanguageById(string id)
        {
            object found;
            // A null id returns null without building the cache.
            if (id != null)
            {
                if ((this.languagesById == null) || !this.languagesById.IsValidFor(this.languages))
                {
                    // Rebuilds from scratch with capacity equal to the array length. Null entries
                    // are skipped, and every other entry is stored under its id in array order.
                    this.languagesById = new ArrayByIdCache(this.languages, this.languages.Length);
                    foreach (LanguageConfig current in this.languages)
                    {
                        if (current != null)
                        {
                            this.languagesById[current.id] = current;
                        }
                    }
                }
                this.languagesById.TryGetValue(id, out found);
            }
            else
            {
                found = null;
            }
            // The as cast gives null for a null result or for an object of another type.
            return (found as LanguageConfig);
        }

        /// <summary>
        /// Resolves each id in order. An unknown or null id yields a null element at that position
        /// instead of being dropped, so the result has ids.Count elements; ids itself must not be
        /// null.
        /// </summary>
        public List<LanguageConfig> GetLanguagesGList(List<string> ids)
        {
            int capacity = ids.Count;
            List<LanguageConfig> list = new List<LanguageConfig>(capacity);
            for (int i = 0; i < capacity; i++)
            {
                list.Add(this.GetLanguageById(ids[i]));
            }
            return list;
        }

        /// <summary>
        /// Fills the result from the last index down to 0, with each slot matching the id at the
        /// same index. For example, ids {"en", "zz"} with only "en" defined gives {enConfig, null},
        /// and an empty array gives an empty array.
        /// </summary>
        public LanguageConfig[] GetLanguagesList(string[] ids)
        {
            int index = ids.Length;
            LanguageConfig[] configArray = new LanguageConfig[index];
            index--;
            while (index >= 0)
            {
                configArray[index] = this.GetLanguageById(ids[index]);
                index--;
            }
            return configArray;
        }

        /// <summary>
        /// Same scheme as GetLanguageById, applied to translations: a null id gives null, the cache
        /// is rebuilt when IsValidFor fails, and null entries are not indexed.
        /// </summary>
        public Translation GetTranslationById(string id)
        {
            object found;
            if (id != null)
            {
                if ((this.translationsById == null) || !this.translationsById.IsValidFor(this.translations))
                {
                    this.translationsById = new ArrayByIdCache(this.translations, this.translations.Length);
                    foreach (Translation current in this.translations)
                    {
                        if (current != null)
                        {
                            this.translationsById[current.id] = current;
                        }
                    }
                }
                this.translationsById.TryGetValue(id, out found);
            }
            else
            {
                found = null;
            }
            return (found as Translation);
        }

        /// <summary>
        /// Preserves order, and missing ids give null elements.
        /// </summary>
        public List<Translation> GetTranslationsGList(List<string> ids)
        {
            int capacity = ids.Count;
            List<Translation> list = new List<Translation>(capacity);
            for (int i = 0; i < capacity; i++)
            {
                list.Add(this.GetTranslationById(ids[i]));
            }
            return list;
        }

        /// <summary>
        /// Filled backward like GetLanguagesList. LangSettings.bakedTexts calls this to resolve its
        /// ids.
        /// </summary>
        public Translation[] GetTranslationsList(string[] ids)
        {
            int index = ids.Length;
            Translation[] translationArray = new Translation[index];
            index--;
            while (index >= 0)
            {
                translationArray[index] = this.GetTranslationById(ids[index]);
                index--;
            }
            return translationArray;
        }

        /// <summary>
        /// The version is stored under key 100 and read back by ReadKey, so SetVersion followed by
        /// Write persists it.
        /// </summary>
        public override string GetVersion()
        {
            return this.version;
        }

        public override void SetVersion(string ver)
        {
            this.version = ver;
        }

        /// <summary>
        /// Replacing translations or languages here does not touch the id caches directly; the next
        /// lookup rebuilds them if IsValidFor fails for the new array.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.translations = (Translation[]) _input.ReadObjects(typeof(Translation));
                    break;

                case 2:
                    this.languages = (LanguageConfig[]) _input.ReadObjects(typeof(LanguageConfig));
                    break;

                case 100:
                    this.version = _input.ReadString();
                    break;

                case 0x65:
                    this.selectedLanguage_id = _input.ReadString();
                    break;

                case 0x66:
                    this.settings = (LangSettings) _input.ReadObject(typeof(LangSettings));
                    break;

                case 0x67:
                    this.minimumClientVersion = _input.ReadString();
                    break;

                case 0x68:
                    this.maximumClientVersion = _input.ReadString();
                    break;

                default:
                    _input.Skip();
                    break;
            }
        }

        /// <summary>
        /// Arrays are written when non-null, even if empty, and strings only when non-empty. Keys
        /// 0x65 to 0x68 are 101 to 104.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (this.translations != null)
            {
                _output.Write(1, this.translations);
            }
            if (this.languages != null)
            {
                _output.Write(2, this.languages);
            }
            if (!string.IsNullOrEmpty(this.version))
            {
                _output.Write(100, this.version);
            }
            if (!string.IsNullOrEmpty(this.selectedLanguage_id))
            {
                _output.Write(0x65, this.selectedLanguage_id);
            }
            if (this.settings != null)
            {
                _output.Write(0x66, this.settings, true);
            }
            if (!string.IsNullOrEmpty(this.minimumClientVersion))
            {
                _output.Write(0x67, this.minimumClientVersion);
            }
            if (!string.IsNullOrEmpty(this.maximumClientVersion))
            {
                _output.Write(0x68, this.maximumClientVersion);
            }
        }

        [JsonIgnore]
        public LanguageConfig selectedLanguage
        {
            get
            {
                // _IsPropertyDirty decides, from the cached object and the current id, whether to
                // look the language up again through GetDb<LangConfig>().
                if (base._IsPropertyDirty(this._selectedLanguage, this.selectedLanguage_id))
                {
                    this._selectedLanguage = base.GetDb<LangConfig>().GetLanguageById(this.selectedLanguage_id);
                }
                return this._selectedLanguage;
            }
            set
            {
                // Setting null stores an empty id, which clears the serialized selection, so Write
                // leaves out key 0x65.
                this.selectedLanguage_id = (value != null) ? value.id : string.Empty;
                this._selectedLanguage = value;
            }
        }
    }
}
