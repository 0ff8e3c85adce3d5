/*
 * Describes one upgrade: its type and category, maximum level, unlock and per-level Resource
 * costs, display strings, star settings and up to three unlock requirements, each an optional
 * nested object. ReadKey fills fields by key, using ReadObject and ReadObjects for nested types.
 * Write emits each field only when it is non-default or non-null. Keys jump from 9 to 30, and any
 * key outside those handled is skipped on read.
 */
using System.ComponentModel;
using valvivex;
using JsonFx.Json;
using System.Linq;
using ZstdNet;
namespace pelvotro.pangolin.config
{
	public class UpgradeItem : valvivex.ValvivexItem {
		[DefaultValue(UpgradeType.None)]
		public UpgradeType upgradeType = UpgradeType.None;
		[DefaultValue(0)]
		public int maxLevel = 0;
		[DefaultValue((object)null)]
		public Resource unlockCost = null;
		/// <summary>
		/// levelCost starts as an empty array rather than null. The null check in Write therefore
		/// passes, and the empty array is handed to the output.
		/// </summary>
		public Resource[] levelCost = new Resource[]{};
		[DefaultValue("")]
		public string locString = string.Empty;
		[DefaultValue("")]
		public string icon = string.Empty;
		[DefaultValue("")]
		public string locDesc = string.Empty;
		[DefaultValue(0)]
		public int stars = 0;
		[DefaultValue(0)]
		public int levelsPerStar = 0;
		[DefaultValue((object)null)]
		public VehicleUnlockRequirementOtherVehicle requireOtherVehicle = null;
		[DefaultValue((object)null)]
		public VehicleUnlockRequirementPlayerLevel requirePlayerLevel = null;
		[DefaultValue((object)null)]
		public VehicleUnlockRequirementStat requireStat = null;
		[DefaultValue(UpgradeCategoryType.NA)]
		public UpgradeCategoryType upgradeCategory = UpgradeCategoryType.NA;
		[DefaultValue("")]
		public string sfx = string.Empty;
		public UpgradeItem () : base() {
		}
		public UpgradeItem (ValvivexRoot root) : base(root) {
		}
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1: // upgradeType
				// upgradeType is read as unsigned and cast, so a number outside the UpgradeType
				// members is kept unchanged.
				upgradeType = (UpgradeType)_input.ReadUint();
				break;
				case 2: // maxLevel
				maxLevel = _input.ReadInt();
				break;
				case 3: // unlockCost
				// A repeated key 3 overwrites unlockCost, so the last occurrence in the stream
				// wins.
				unlockCost = (Resource)_input.ReadObject(typeof(Resource));
				break;
				case 4: // levelCost
				levelCost = (Resource[])_input.ReadObjects(typeof(Resource));
				break;
				case 5: // locString
				locString = _input.ReadString();
				break;
				case 6: // icon
				icon = _input.ReadString();
				break;
				case 7: // locDesc
				locDesc = _input.ReadString();
				break;
				case 8: // stars
				stars = _input.ReadInt();
				break;
				case 9: // levelsPerStar
				levelsPerStar = _input.ReadInt();
				break;
				case 30: // requireOtherVehicle
				requireOtherVehicle = (VehicleUnlockRequirementOtherVehicle)_input.ReadObject(typeof(VehicleUnlockRequirementOtherVehicle));
				break;
				case 31: // requirePlayerLevel
				requirePlayerLevel = (VehicleUnlockRequirementPlayerLevel)_input.ReadObject(typeof(VehicleUnlockRequirementPlayerLevel));
				break;
				case 32: // requireStat
				requireStat = (VehicleUnlockRequirementStat)_input.ReadObject(typeof(VehicleUnlockRequirementStat));
				break;
				case 33: // upgradeCategory
				upgradeCategory = (UpgradeCategoryType)_input.ReadUint();
				break;
				case 34: // sfx
				sfx = _input.ReadString();
				break;
				default:
				_input.Skip();
				break;
			}
		}
		public override void Write(ProtoOutput _output) {
			if (upgradeType != UpgradeType.None) {
				_output.Write(1U, (uint)upgradeType);
			}
			if (maxLevel != 0) {
				_output.Write(2U, maxLevel);
			}
			if (unlockCost != null) {
				_output.Write(3U, unlockCost, true);
			}
			if (levelCost != null) {
				_output.Write(4U, (ProtoItem[])levelCost);
			}
			if (!string.IsNullOrEmpty(locString)) {
				_output.Write(5U, locString);
			}
			if (!string.IsNullOrEmpty(icon)) {
				_output.Write(6U, icon);
			}
			if (!string.IsNullOrEmpty(locDesc)) {
				_output.Write(7U, locDesc);
			}
			if (stars != 0) {
				_output.Write(8U, stars);
			}
			if (levelsPerStar != 0) {
				_output.Write(9U, levelsPerStar);
			}
			// The three requirement objects are independent. Any mix of them can be null, and each
			// null one is left out of the output.
			if (requireOtherVehicle != null) {
				_output.Write(30U, requireOtherVehicle, true);
			}
			if (requirePlayerLevel != null) {
				_output.Write(31U, requirePlayerLevel, true);
			}
			if (requireStat != null) {
				_output.Write(32U, requireStat, true);
			}
			// NA is the default category, so an item left at NA carries no key 33 and reads back
			// as NA.
			if (upgradeCategory != UpgradeCategoryType.NA) {
				_output.Write(33U, (uint)upgradeCategory);
			}
			if (!string.IsNullOrEmpty(sfx)) {
				_output.Write(34U, sfx);
			}
		}
	}


}
