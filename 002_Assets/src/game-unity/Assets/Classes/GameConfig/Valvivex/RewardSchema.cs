/*
 * Reward records whose subtype is chosen from the stream. The base Reward writes Id, quantity,
 * Weighting and chest_id. Each subclass writes its own fields as one nested message under its own
 * key: PlayerBuff 2, Currency 3, Drone 5, Skin 6, Subscription 7, Stat 8, VaultUnlock 9 and
 * VehicleBody 12. ReadAndCreate scans the headers for that key, builds the matching subclass,
 * rewinds, and reads the whole record into it. In each subclass a private _rwself flag is true
 * only during the nested read or write. Id-backed properties fetch configs from the GameConfig
 * database and cache them.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public partial class Reward : ValvivexItem, DerivedValvivexItem
    {
        /// <summary>
        /// Keys 1, 4, 10 and 11 carry these base fields at the outer level of every subtype,
        /// because each subclass passes keys it does not own to this class.
        /// </summary>
        [DefaultValue("")]
        public string Id = string.Empty;
        [DefaultValue(1)]
        public int quantity = 1;
        [DefaultValue(0)]
        public int Weighting = 0;
        [DefaultValue("")]
        public string chest_id = string.Empty;
        /// <summary>
        /// Cached chest behind the chest property, filled from chest_id.
        /// </summary>
        private ChestTemplate _chest;
        public Reward()
          :
          base()
        {
        }

        public Reward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public ChestTemplate chest
        {
            get
            {
                // The getter refetches by chest_id whenever _IsPropertyDirty returns true for the
                // cached object and the current id. Otherwise it returns the cache without a
                // lookup.
                if (this._IsPropertyDirty((object)this._chest, this.chest_id))
                    this._chest = this.GetDb<GameConfig>().GetChestDatabaseById(this.chest_id);
                return this._chest;
            }
            set
            {
                // Assigning null stores an empty id, which Write then omits, so clearing the
                // property also removes key 11 from the output.
                this.chest_id = value == null ? string.Empty : value.id;
                this._chest = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            // Subclasses intercept their own key before calling this method, so a subclass key
            // lands here only on an object that does not own it. The nested message is then read
            // back into this same object, and its inner keys pass through ReadKey again as outer
            // keys instead of being skipped.
            switch (_key)
            {
                case 1:
                    this.Id = _input.ReadString();
                    break;
                case 2:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 3:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 4:
                    this.quantity = _input.ReadInt();
                    break;
                case 5:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 6:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 7:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 8:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 9:
                    _input.ReadObject((ProtoItem)this);
                    break;
                case 10:
                    this.Weighting = _input.ReadInt();
                    break;
                case 11:
                    this.chest_id = _input.ReadString();
                    break;
                case 12:
                    _input.ReadObject((ProtoItem)this);
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public static Reward ReadAndCreate(ProtoInput _input)
        {
            // The checkpoint marks the start of the record, so the type-detecting scan below can
            // be undone.
            ProtoInput.CheckpointItem checkPoint = _input.StartCheckPoint();
            Reward objectInstance = (Reward)null;
            // The loop runs until a subclass key creates an instance or a header of 0 stops the
            // scan. The first subclass key in the stream decides the type, even if more follow.
            while (objectInstance == null)
            {
                int key = _input.ReadFieldHeader();
                if (key != 0)
                {
                    switch (key)
                    {
                        case 2:
                            objectInstance = (Reward)new PlayerBuffReward();
                            break;
                        case 3:
                            objectInstance = (Reward)new CurrencyReward();
                            break;
                        case 5:
                            objectInstance = (Reward)new DroneReward();
                            break;
                        case 6:
                            objectInstance = (Reward)new SkinReward();
                            break;
                        case 7:
                            objectInstance = (Reward)new SubscriptionReward();
                            break;
                        case 8:
                            objectInstance = (Reward)new StatReward();
                            break;
                        case 9:
                            objectInstance = (Reward)new VaultUnlockReward();
                            break;
                        case 12:
                            objectInstance = (Reward)new VehicleBodyReward();
                            break;
                        // Base fields and unknown keys are skipped, and continue moves on to the
                        // next header. Example: for headers 1, 4, 6, the Id and quantity fields
                        // are skipped, then key 6 creates a SkinReward.
                        default:
                            _input.Skip();
                            continue;
                    }
                }
                else
                    break;
            }
            // If no subclass key was found, the result is a plain Reward.
            if (objectInstance == null)
                objectInstance = new Reward();
            // The rewind is needed because the scan has already consumed the base fields that came
            // before the subclass key. Without it, the created object would miss them.
            _input.RestoreCheckpoint(checkPoint);
            // Reading the whole record now runs through the subclass's ReadKey. That method
            // handles its own key and passes the base keys down to Reward.ReadKey.
            _input.ReadObject((ProtoItem)objectInstance);
            return objectInstance;
        }

        public override void Write(ProtoOutput _output)
        {
            // Each base field is omitted when it equals its initializer: empty strings, quantity
            // 1, Weighting 0. A reader falls back to the same values, so quantity 3 is written
            // under key 4 but quantity 1 is not.
            if (!string.IsNullOrEmpty(this.Id))
                _output.Write(1U, this.Id);
            if (this.quantity != 1)
                _output.Write(4U, this.quantity);
            if (this.Weighting != 0)
                _output.Write(10U, this.Weighting);
            if (string.IsNullOrEmpty(this.chest_id))
                return;
            _output.Write(11U, this.chest_id);
        }
    }

    public partial class SkinReward : Reward
    {
        [DefaultValue("")]
        public string OldSkinId = string.Empty;
        /// <summary>
        /// A null Skin_id means no skin. Write treats 0 the same as null, and after a read without
        /// key 2 the field stays null, so a Skin_id of 0 comes back as null.
        /// </summary>
        [DefaultValue(0)]
        public uint? Skin_id;
        /// <summary>
        /// Cached SkinConfig behind the Skin property.
        /// </summary>
        private SkinConfig _Skin;
        /// <summary>
        /// True only while this object's key-6 nested message is being read or written.
        /// </summary>
        private bool _rwself;
        public SkinReward()
          :
          base()
        {
        }

        public SkinReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public SkinConfig Skin
        {
            get
            {
                // The skin is refetched through GetSkinConfigById when _IsPropertyDirty returns
                // true. A null Skin_id yields null without any lookup.
                if (this._IsPropertyDirty((object)this._Skin, this.Skin_id))
                    this._Skin = this.Skin_id.HasValue ? this.GetDb<GameConfig>().GetSkinConfigById(this.Skin_id.Value) : (SkinConfig)null;
                return this._Skin;
            }
            set
            {
                // Assigning null stores a null id rather than 0.
                this.Skin_id = value == null ? new uint?() : new uint?(value.id);
                this._Skin = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.OldSkinId = _input.ReadString();
                        break;
                    case 2:
                        this.Skin_id = new uint?(_input.ReadUint());
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 6)
            {
                // Setting the flag before ReadObject routes the nested message's keys to the
                // switch above. Resetting it afterwards lets later outer keys reach the base
                // class.
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                if (!string.IsNullOrEmpty(this.OldSkinId))
                    _output.Write(1U, this.OldSkinId);
                if (!this.Skin_id.HasValue || this.Skin_id.Value == 0U)
                    return;
                _output.Write(2U, this.Skin_id.Value);
            }
            else
            {
                // The outer layer writes the base fields first, then this same object again as the
                // key-6 message with _rwself set. That makes the recursive Write take the inner
                // branch.
                base.Write(_output);
                this._rwself = true;
                _output.Write(6U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    /// <summary>
    /// A reward subtype with no fields of its own. It writes an empty nested message under key 9,
    /// which ReadAndCreate uses to pick this type, and it skips every key found inside that
    /// message.
    /// </summary>
    public class VaultUnlockReward : Reward
    {
        private bool _rwself;
        public VaultUnlockReward()
          :
          base()
        {
        }

        public VaultUnlockReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                // There are no inner fields, so each key inside the key-9 message is skipped.
                _input.Skip();
            }
            else
            {
                if (_key == 9)
                {
                    this._rwself = true;
                    _input.ReadObject((ProtoItem)this);
                    this._rwself = false;
                    return;
                }
                base.ReadKey(_key, _input);
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Inside the nested write there is nothing to emit, so the key-9 message stays empty.
            if (this._rwself)
                return;
            base.Write(_output);
            this._rwself = true;
            _output.Write(9U, (ProtoItem)this, true);
            this._rwself = false;
        }
    }

    public partial class StatReward : Reward
    {
        /// <summary>
        /// This field has no DefaultValue and is written unconditionally, so StatType.None is still
        /// emitted under inner key 1.
        /// </summary>
        public StatType stat = StatType.None;
        [DefaultValue(0L)]
        public long amount = 0L;
        [DefaultValue(StatAwardType.Set)]
        public StatAwardType awardType = StatAwardType.Set;
        /// <summary>
        /// True only while the key-8 nested message is being read or written.
        /// </summary>
        private bool _rwself;
        public StatReward()
          :
          base()
        {
        }

        public StatReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.stat = (StatType)_input.ReadUint();
                        break;
                    case 2:
                        // amount is a long, read with ReadLong to match the long Write overload
                        // used for inner key 2.
                        this.amount = _input.ReadLong();
                        break;
                    case 3:
                        this.awardType = (StatAwardType)_input.ReadUint();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 8)
            {
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                _output.Write(1U, (uint)this.stat);
                if (this.amount != 0L)
                    _output.Write(2U, this.amount);
                // awardType is omitted at its Set default and amount at 0, and a reader keeps
                // those initializers. For example, an awardType other than Set is written under
                // inner key 3.
                if (this.awardType == StatAwardType.Set)
                    return;
                _output.Write(3U, (uint)this.awardType);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                // This writes the base fields, then this object as the key-8 message with the flag
                // set.
                _output.Write(8U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    public partial class SubscriptionReward : Reward
    {
        [DefaultValue("")]
        public string orderId = string.Empty;
        [DefaultValue(0L)]
        public long subscriptionStartTimestamp = 0L;
        [DefaultValue(0L)]
        public long subscriptionExpiryTimestamp = 0L;
        [DefaultValue("")]
        public string subscriptionConfig_id = string.Empty;
        /// <summary>
        /// Cached SubscriptionConfig behind the subscriptionConfig property.
        /// </summary>
        private SubscriptionConfig _subscriptionConfig;
        private bool _rwself;
        public SubscriptionReward()
          :
          base()
        {
        }

        public SubscriptionReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public SubscriptionConfig subscriptionConfig
        {
            get
            {
                // The config is refetched by id through GetSubscriptionConfigById whenever
                // _IsPropertyDirty returns true for the cache and the current id.
                if (this._IsPropertyDirty((object)this._subscriptionConfig, this.subscriptionConfig_id))
                    this._subscriptionConfig = this.GetDb<GameConfig>().GetSubscriptionConfigById(this.subscriptionConfig_id);
                return this._subscriptionConfig;
            }
            set
            {
                // Assigning null stores an empty id, which Write still emits under inner key 2.
                this.subscriptionConfig_id = value == null ? string.Empty : value.id;
                this._subscriptionConfig = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.orderId = _input.ReadString();
                        break;
                    case 2:
                        this.subscriptionConfig_id = _input.ReadString();
                        break;
                    case 3:
                        // Both timestamps are read with ReadLongZ, which pairs with the WriteZ
                        // calls in Write. The read and write variants must stay matched.
                        this.subscriptionStartTimestamp = _input.ReadLongZ();
                        break;
                    case 4:
                        this.subscriptionExpiryTimestamp = _input.ReadLongZ();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 7)
            {
                // The nested message under key 7 holds the subscription fields, read into this
                // object with the flag set.
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                if (!string.IsNullOrEmpty(this.orderId))
                    _output.Write(1U, this.orderId);
                // The config id is written even when empty. orderId and the two timestamps, by
                // contrast, are omitted at their empty or zero defaults.
                _output.Write(2U, this.subscriptionConfig_id);
                if (this.subscriptionStartTimestamp != 0L)
                    _output.WriteZ(3U, this.subscriptionStartTimestamp);
                if (this.subscriptionExpiryTimestamp == 0L)
                    return;
                _output.WriteZ(4U, this.subscriptionExpiryTimestamp);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                _output.Write(7U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    public class CurrencyReward : Reward
    {
        /// <summary>
        /// A nested Resource. Null means no currency, and in that case no key 1 is written.
        /// </summary>
        [DefaultValue(null)]
        public Resource Currency = (Resource)null;
        [DefaultValue(false)]
        public bool ScalesWithPlayerLevel = false;
        private bool _rwself;
        public CurrencyReward()
          :
          base()
        {
        }

        public CurrencyReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        // The currency is decoded as its own Resource object through
                        // ReadObject(typeof(Resource)), not through this object's ReadKey.
                        this.Currency = (Resource)_input.ReadObject(typeof(Resource));
                        break;
                    case 2:
                        this.ScalesWithPlayerLevel = _input.ReadBool();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 3)
            {
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                if (this.Currency != null)
                    _output.Write(1U, (ProtoItem)this.Currency, true);
                // A false ScalesWithPlayerLevel is the default and is omitted.
                if (!this.ScalesWithPlayerLevel)
                    return;
                _output.Write(2U, this.ScalesWithPlayerLevel);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                // This writes the base fields, then this object as the key-3 message with _rwself
                // set.
                _output.Write(3U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    public partial class PlayerBuffReward : Reward
    {
        [DefaultValue("")]
        public string PlayerBuff_id = string.Empty;
        /// <summary>
        /// Cached template behind the PlayerBuff property.
        /// </summary>
        private PlayerBuffTemplate _PlayerBuff;
        private bool _rwself;
        public PlayerBuffReward()
          :
          base()
        {
        }

        public PlayerBuffReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public PlayerBuffTemplate PlayerBuff
        {
            get
            {
                // The buff is refetched through GetPlayerBuffTemplateById whenever
                // _IsPropertyDirty returns true for the cache and PlayerBuff_id.
                if (this._IsPropertyDirty((object)this._PlayerBuff, this.PlayerBuff_id))
                    this._PlayerBuff = this.GetDb<GameConfig>().GetPlayerBuffTemplateById(this.PlayerBuff_id);
                return this._PlayerBuff;
            }
            set
            {
                // This uses the template's Id member, while the other id-backed properties here
                // use id.
                this.PlayerBuff_id = value == null ? string.Empty : value.Id;
                this._PlayerBuff = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.PlayerBuff_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 2)
            {
                // The key-2 nested message carries only PlayerBuff_id, read with the flag set.
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                // The buff id is written even when it is empty.
                _output.Write(1U, this.PlayerBuff_id);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                _output.Write(2U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    public partial class DroneReward : Reward
    {
        [DefaultValue("")]
        public string Drone_id = string.Empty;
        /// <summary>
        /// Cached template behind the Drone property.
        /// </summary>
        private DroneTemplate _Drone;
        private bool _rwself;
        public DroneReward()
          :
          base()
        {
        }

        public DroneReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public DroneTemplate Drone
        {
            get
            {
                // The drone is refetched through GetDroneDatabaseById whenever _IsPropertyDirty
                // returns true for the cache and Drone_id.
                if (this._IsPropertyDirty((object)this._Drone, this.Drone_id))
                    this._Drone = this.GetDb<GameConfig>().GetDroneDatabaseById(this.Drone_id);
                return this._Drone;
            }
            set
            {
                this.Drone_id = value == null ? string.Empty : value.id;
                this._Drone = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.Drone_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 5)
            {
                // The key-5 nested message carries only Drone_id, read with the flag set.
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                // The drone id is written even when it is empty.
                _output.Write(1U, this.Drone_id);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                _output.Write(5U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }

    public partial class VehicleBodyReward : Reward
    {
        /// <summary>
        /// Like Skin_id, a body_id of 0 or null is omitted on write, and after a read without inner
        /// key 1 it comes back as null.
        /// </summary>
        [DefaultValue(0)]
        public uint? body_id;
        private VehicleBodyConfig _body;
        private bool _rwself;
        public VehicleBodyReward()
          :
          base()
        {
        }

        public VehicleBodyReward(ValvivexRoot root)
          :
          base(root)
        {
        }

        [JsonIgnore]
        public VehicleBodyConfig body
        {
            get
            {
                // The body is refetched through GetVehicleBodyConfigById when _IsPropertyDirty
                // returns true. A null id gives null without any lookup.
                if (this._IsPropertyDirty((object)this._body, this.body_id))
                    this._body = this.body_id.HasValue ? this.GetDb<GameConfig>().GetVehicleBodyConfigById(this.body_id.Value) : (VehicleBodyConfig)null;
                return this._body;
            }
            set
            {
                // Assigning null stores a null id rather than 0.
                this.body_id = value == null ? new uint?() : new uint?(value.id);
                this._body = value;
            }
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (this._rwself)
            {
                switch (_key)
                {
                    case 1:
                        this.body_id = new uint?(_input.ReadUint());
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == 12)
            {
                // The key-12 nested message carries only body_id, read with the flag set.
                this._rwself = true;
                _input.ReadObject((ProtoItem)this);
                this._rwself = false;
            }
            else
                base.ReadKey(_key, _input);
        }

        public override void Write(ProtoOutput _output)
        {
            if (this._rwself)
            {
                if (!this.body_id.HasValue || this.body_id.Value == 0U)
                    return;
                _output.Write(1U, this.body_id.Value);
            }
            else
            {
                base.Write(_output);
                this._rwself = true;
                // This writes the base fields, then this object as the key-12 message with the
                // flag set.
                _output.Write(12U, (ProtoItem)this, true);
                this._rwself = false;
            }
        }
    }
}
