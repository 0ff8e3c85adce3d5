/*
 * Shop settings for time-limited bundles: a cooldown and a display count. Both have non-zero
 * defaults that the writer leaves out.
 */
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class ShopConfig : ValvivexItem
    {
        [DefaultValue(300)]
        public int TimeLimitedBundleCooldown = 300;
        [DefaultValue(2)]
        public int TimeLimitedBundleDisplayAmount = 2;
        public ShopConfig()
          :
          base()
        {
        }

        public ShopConfig(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.TimeLimitedBundleCooldown = _input.ReadInt();
                    break;
                case 2:
                    this.TimeLimitedBundleDisplayAmount = _input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // The literals 300 and 2 repeat the initializers and the DefaultValue attributes. A
            // value equal to them is not written, so the reader's initializer supplies it.
            // Changing a default therefore means changing all three places together.
            if (this.TimeLimitedBundleCooldown != 300)
                _output.Write(1U, this.TimeLimitedBundleCooldown);
            if (this.TimeLimitedBundleDisplayAmount == 2)
                return;
            _output.Write(2U, this.TimeLimitedBundleDisplayAmount);
        }
    }
}
