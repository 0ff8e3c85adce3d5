using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// Base of all requirements. Key 1 is the id, and each of keys 2–12 selects a subtype whose
    /// fields sit in a message nested under that key.
    /// </summary>
    public class Requirement : ValvivexItem, DerivedValvivexItem
    {
        public string id = string.Empty;

        public Requirement() : base() { }

        public Requirement(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            // A subtype intercepts its own key first, so keys 2–12 arrive here only when they name
            // a different subtype.
            switch(_key)
            {
                case 1:
                    this.id = _input.ReadString ();
                    break;
                case 2:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 3:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 4:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 5:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 6:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 7:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 8:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 9:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 10:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 11:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                case 12:
                    _input.ReadObject ((ProtoItem)this);
                    break;
                default:
                    _input.Skip ();
                    break;
            }
        }

        /// <summary>
        /// Scans from a checkpoint for the first subtype key, creates that type, then rewinds and
        /// reads the whole message into it.
        /// </summary>
        public static new Requirement ReadAndCreate(ProtoInput _input)
        {
            valvivex.ProtoInput.CheckpointItem ci = _input.StartCheckPoint ();
            Requirement temp = null;
            while ((object)temp == null)
            {
                // Zero marks the end of the message. The loop then exits with temp still null.
                int key = _input.ReadFieldHeader ();
                if (key == 0)
                    break;
                switch(key)
                {
                    case 2:
                        temp = new StatRequirement ();
                        break;
                    case 3:
                        temp = new DateTimeRequirement ();
                        break;
                    case 4:
                        temp = new OrListRequirement ();
                        break;
                    case 5:
                        temp = new RegionRequirement ();
                        break;
                    case 6:
                        temp = new LanguageRequirement ();
                        break;
                    case 7:
                        temp = new DaysSincePurchaseRequirement ();
                        break;
                    case 8:
                        temp = new DaysSinceLoginRequirement ();
                        break;
                    case 9:
                        temp = new PurchaseLimitRequirement ();
                        break;
                    case 10:
                        temp = new EnvironmentRequirement ();
                        break;
                    case 11:
                        temp = new FeatureFlagRequirement ();
                        break;
                    case 12:
                        temp = new VehicleBodyRequirement ();
                        break;
                    default:
                        // Key 1 and unknown keys are skipped during the scan. When several subtype
                        // keys appear, the first one wins.
                        _input.Skip ();
                        break;
                }
            }
            // With no subtype key present, the result is a plain Requirement carrying only the id.
            if ((object)temp == null)
                temp = new Requirement ();
            // The scan consumed fields, including any id before the subtype key. Rewinding lets
            // the new instance read all of them.
            _input.RestoreCheckpoint (ci);
            _input.ReadObject ((ProtoItem)temp);
            return temp;
        }

        public override void Write(ProtoOutput _output)
        {
            // id is always written. Subtypes call this before opening their own nested key.
            _output.Write (1, this.id);
        }
    }
}
