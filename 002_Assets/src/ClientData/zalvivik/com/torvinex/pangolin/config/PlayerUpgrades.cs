using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config
{
    /// <summary>
    /// An id plus a list of UpgradeItem under key 2.
    /// </summary>
    public class PlayerUpgrades : ValvivexItem
    {
        public string id = string.Empty;
        public UpgradeItem[] upgradeOptions = new UpgradeItem[0];

        public PlayerUpgrades() : base() { }

        public PlayerUpgrades(ValvivexRoot root) : base(root) { }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch(_key)
            {
                case 1:
                    this.id = _input.ReadString ();
                    break;
                case 2:
                    // The runtime cast requires ReadObjects to have built an UpgradeItem array.
                    this.upgradeOptions = (UpgradeItem[])(object)_input.ReadObjects (typeof(UpgradeItem));
                    break;
                default:
                    _input.Skip ();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            _output.Write (1, this.id);
            // A null list writes nothing, so null and empty both read back as an empty array.
            if (this.upgradeOptions != null)
                _output.Write (2, (valvivex.ProtoItem[])this.upgradeOptions);
        }
    }
}
