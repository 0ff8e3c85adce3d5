/*
 * Pairs an optional StatCondition with an optional unlock cost and a list of level costs,
 * serialized under keys 1 to 3. Null nested objects are omitted on write and stay null on read
 * unless their key appears. levelCosts starts as an empty array and is written whenever it is
 * non-null.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class UpgradeRanks : valvivex.ValvivexItem {
		[DefaultValue((object)null)]
		public StatCondition condition = null;
		[DefaultValue((object)null)]
		public Resource unlockCost = null;
		public Resource[] levelCosts = new Resource[]{};
		public UpgradeRanks () : base() {
		}
		public UpgradeRanks (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // condition
				condition = (StatCondition)_input.ReadObject(typeof(StatCondition));
				break;
				case 2: // unlockCost
				unlockCost = (Resource)_input.ReadObject(typeof(Resource));
				break;
				case 3: // levelCosts
				// The whole array is replaced on read, not appended to.
				levelCosts = (Resource[])_input.ReadObjects(typeof(Resource));
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			if (condition != null) {
				_output.Write(1U, condition, true);
			}
			if (unlockCost != null) {
				_output.Write(2U, unlockCost, true);
			}
			if (levelCosts != null) {
				_output.Write(3U, (ProtoItem[])levelCosts);
			}
		}
	}


}
