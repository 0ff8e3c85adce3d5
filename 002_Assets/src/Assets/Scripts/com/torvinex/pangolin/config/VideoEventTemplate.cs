/*
 * Holds one video event configuration record and moves it to and from a keyed binary stream.
 * ReadKey is called once for each decoded key: it fills the matching public field or skips an
 * unknown key. Write always emits the id and emits every other field only when it differs from its
 * declared default, in ascending key order. Title, Content, Reward, CTAText and Feature travel
 * only as string ids. Their properties turn those ids into objects on read, looking them up in the
 * LangConfig or GameConfig database obtained through GetDb, and cache the result in a
 * non-serialized field.
 */
namespace pelvotro.pangolin.config
{
    using pelvotro.sharedlang;
    using JsonFx.Json;
    using valvivex;
    using System;
    using System.ComponentModel;

    [Serializable]
    public class VideoEventTemplate : ValvivexItem
    {
        /// <summary>
        /// Cache behind the Title property. NonSerialized keeps it out of binary serialization and
        /// the property carries JsonIgnore, so only Title_id is persisted.
        /// </summary>
        [NonSerialized]
        private Translation _Title;
        [NonSerialized]
        private Translation _Content;
        [DefaultValue(0)]
        public int DailyCount;
        [NonSerialized]
        private ChestTemplate _Reward;
        /// <summary>
        /// The field has no initializer, so it starts at the enum's zero value. An omitted key 10
        /// therefore reads back as AfterFirstRace only if that member is zero.
        /// </summary>
        [DefaultValue(VideoEventType.AfterFirstRace)]
        public VideoEventType Event;
        [DefaultValue(0)]
        public int EventDuration;
        [NonSerialized]
        private Translation _CTAText;
        [DefaultValue(false)]
        public bool IsInterstitial;
        [NonSerialized]
        private FeatureFlag _Feature;
        [DefaultValue(0)]
        public int EventCooldown;
        [DefaultValue(0)]
        public int GlobalCooldown;
        /// <summary>
        /// The id is the one string written unconditionally, under key 1, even when it is empty.
        /// </summary>
        public string id = string.Empty;
        [DefaultValue("")]
        public string Title_id = string.Empty;
        [DefaultValue("")]
        public string Content_id = string.Empty;
        [DefaultValue("")]
        public string Sprite = string.Empty;
        /// <summary>
        /// Starts as an empty array. Write emits it whenever it is not null, so an empty array is
        /// still passed to the output under key 5.
        /// </summary>
        public StatCondition[] Conditions = new StatCondition[0];
        [DefaultValue("")]
        public string Reward_id = string.Empty;
        /// <summary>
        /// The default is 1, not 0. Write skips key 9 when the value is exactly 1f, and a read with
        /// no key 9 keeps this initializer, so 1 round-trips without being stored. A weighting of 0
        /// is written like any other value.
        /// </summary>
        [DefaultValue((float) 1f)]
        public float Weighting = 1f;
        [DefaultValue("")]
        public string Emote = string.Empty;
        [DefaultValue("")]
        public string CTAText_id = string.Empty;
        [DefaultValue("")]
        public string Feature_id = string.Empty;

        public VideoEventTemplate()
        {
        }

        public VideoEventTemplate(ValvivexRoot root) : base(root)
        {
        }

        /// <summary>
        /// The getter asks _IsPropertyDirty about the cached _Title and Title_id, re-resolves
        /// through LangConfig by id when it returns true, and otherwise returns the cache. The
        /// setter updates id and cache together and stores an empty id for null, so Write then
        /// omits key 2.
        /// </summary>
        [JsonIgnore]
        public Translation Title
        {
            get
            {
                if (this._IsPropertyDirty(this._Title, this.Title_id))
                {
                    this._Title = base.GetDb<LangConfig>().GetTranslationById(this.Title_id);
                }
                return this._Title;
            }
            set
            {
                this.Title_id = (value != null) ? value.id : string.Empty;
                this._Title = value;
            }
        }

        /// <summary>
        /// Same pattern as Title, resolved from LangConfig through Content_id and persisted under
        /// key 3.
        /// </summary>
        [JsonIgnore]
        public Translation Content
        {
            get
            {
                if (this._IsPropertyDirty(this._Content, this.Content_id))
                {
                    this._Content = base.GetDb<LangConfig>().GetTranslationById(this.Content_id);
                }
                return this._Content;
            }
            set
            {
                this.Content_id = (value != null) ? value.id : string.Empty;
                this._Content = value;
            }
        }

        /// <summary>
        /// Resolved from the GameConfig chest database rather than the language config. Only
        /// Reward_id is persisted, under key 8.
        /// </summary>
        [JsonIgnore]
        public ChestTemplate Reward
        {
            get
            {
                if (this._IsPropertyDirty(this._Reward, this.Reward_id))
                {
                    this._Reward = base.GetDb<GameConfig>().GetChestDatabaseById(this.Reward_id);
                }
                return this._Reward;
            }
            set
            {
                this.Reward_id = (value != null) ? value.id : string.Empty;
                this._Reward = value;
            }
        }

        /// <summary>
        /// Same pattern as Title, backed by CTAText_id and key 13.
        /// </summary>
        [JsonIgnore]
        public Translation CTAText
        {
            get
            {
                if (this._IsPropertyDirty(this._CTAText, this.CTAText_id))
                {
                    this._CTAText = base.GetDb<LangConfig>().GetTranslationById(this.CTAText_id);
                }
                return this._CTAText;
            }
            set
            {
                this.CTAText_id = (value != null) ? value.id : string.Empty;
                this._CTAText = value;
            }
        }

        /// <summary>
        /// Resolved from the GameConfig feature flag database by Feature_id. Setting null clears
        /// the id, so key 15 is then left out of the stream.
        /// </summary>
        [JsonIgnore]
        public FeatureFlag Feature
        {
            get
            {
                if (this._IsPropertyDirty(this._Feature, this.Feature_id))
                {
                    this._Feature = base.GetDb<GameConfig>().GetFeatureFlagDatabaseById(this.Feature_id);
                }
                return this._Feature;
            }
            set
            {
                this.Feature_id = (value != null) ? value.id : string.Empty;
                this._Feature = value;
            }
        }

        /// <summary>
        /// Each case reads with the reader that matches its field's type and returns. Only keys
        /// without a case fall through to Skip, which consumes their value so the next key is read
        /// from the right position. Key 7 has no case here and is skipped like any unknown key.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.id =  _input.ReadString();
                    return;

                case 2:
                    this.Title_id =  _input.ReadString();
                    return;

                case 3:
                    this.Content_id =  _input.ReadString();
                    return;

                case 4:
                    this.Sprite =  _input.ReadString();
                    return;

                case 5:
                    this.Conditions =  (StatCondition[]) _input.ReadObjects(typeof(StatCondition));
                    return;

                case 6:
                    this.DailyCount =  _input.ReadInt();
                    return;

                case 8:
                    this.Reward_id =  _input.ReadString();
                    return;

                case 9:
                    this.Weighting =  _input.ReadFloat();
                    return;

                case 10:
                    // The unsigned number is cast straight to VideoEventType. A number that
                    // matches no declared member is kept as a raw enum value.
                    this.Event = (VideoEventType) _input.ReadUint();
                    return;

                case 11:
                    this.EventDuration =  _input.ReadInt();
                    return;

                case 12:
                    this.Emote =  _input.ReadString();
                    return;

                case 13:
                    this.CTAText_id =  _input.ReadString();
                    return;

                case 14:
                    this.IsInterstitial =  _input.ReadBool();
                    return;

                case 15:
                    this.Feature_id =  _input.ReadString();
                    return;

                // Keys 16 and 17 are spelled in hex here. Write uses the same 0x10 and 0x11, and
                // the two places must agree.
                case 0x10:
                    this.EventCooldown =  _input.ReadInt();
                    return;

                case 0x11:
                    this.GlobalCooldown =  _input.ReadInt();
                    return;
            }
            _input.Skip();
        }

        /// <summary>
        /// Every guard compares against the same value as the field's DefaultValue and initializer.
        /// A field left out here reads back as that initializer, because ReadKey never sees its
        /// key. Changing a default in one place without the others alters what round-trips.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            _output.Write(1, this.id);
            if (!string.IsNullOrEmpty(this.Title_id))
            {
                _output.Write(2, this.Title_id);
            }
            if (!string.IsNullOrEmpty(this.Content_id))
            {
                _output.Write(3, this.Content_id);
            }
            if (!string.IsNullOrEmpty(this.Sprite))
            {
                _output.Write(4, this.Sprite);
            }
            if (this.Conditions != null)
            {
                _output.Write(5, this.Conditions);
            }
            if (this.DailyCount != 0)
            {
                _output.Write(6, this.DailyCount);
            }
            if (!string.IsNullOrEmpty(this.Reward_id))
            {
                _output.Write(8, this.Reward_id);
            }
            if (this.Weighting != 1f)
            {
                _output.Write(9, this.Weighting);
            }
            // Only event types other than AfterFirstRace are written, as their unsigned number
            // under key 10.
            if (this.Event != VideoEventType.AfterFirstRace)
            {
                _output.Write(10, (uint) this.Event);
            }
            if (this.EventDuration != 0)
            {
                _output.Write(11, this.EventDuration);
            }
            if (!string.IsNullOrEmpty(this.Emote))
            {
                _output.Write(12, this.Emote);
            }
            if (!string.IsNullOrEmpty(this.CTAText_id))
            {
                _output.Write(13, this.CTAText_id);
            }
            // Booleans are written only when true, so false is never stored.
            if (this.IsInterstitial)
            {
                _output.Write(14, this.IsInterstitial);
            }
            if (!string.IsNullOrEmpty(this.Feature_id))
            {
                _output.Write(15, this.Feature_id);
            }
            if (this.EventCooldown != 0)
            {
                _output.Write(0x10, this.EventCooldown);
            }
            if (this.GlobalCooldown != 0)
            {
                _output.Write(0x11, this.GlobalCooldown);
            }
        }
    }
}
