/*
 * A two-field record that gives a weighting for one reward, named by RewardId. Each field is read
 * and written under its own key.
 */
using System.ComponentModel;
using JsonFx.Json;
using valvivex;

namespace pelvotro.pangolin.config
{
    public class RewardWeightingOverride : ValvivexItem
    {
        [DefaultValue("")]
        public string RewardId = string.Empty;
        [DefaultValue(0)]
        public int Weighting = 0;
        public RewardWeightingOverride()
          :
          base()
        {
        }

        public RewardWeightingOverride(ValvivexRoot root)
          :
          base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {
                case 1:
                    this.RewardId = _input.ReadString();
                    break;
                case 2:
                    // Weighting is read as a signed int, so negative values pass through
                    // unchanged.
                    this.Weighting = _input.ReadInt();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Both fields are omitted at their defaults, an empty RewardId and Weighting 0, and a
            // reader keeps those initializers. For example, Weighting 5 is written under key 2,
            // but Weighting 0 is not.
            if (!string.IsNullOrEmpty(this.RewardId))
                _output.Write(1U, this.RewardId);
            if (this.Weighting == 0)
                return;
            _output.Write(2U, this.Weighting);
        }
    }
}
