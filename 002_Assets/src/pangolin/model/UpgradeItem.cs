/*
 * Stores one upgrade entry as an UpgradeType with a level and a star count. The fields use keys 1,
 * 2 and 4, and Write leaves out a None type and zero numbers. The level and stars use plain
 * ReadInt and Write rather than the Z variants, and both sides must stay the same.
 */
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class UpgradeItem : ProtoItem {
		/// <remarks>Defaults to: None.</remarks>
		[DefaultValue(global::pelvotro.pangolin.config.UpgradeType.None)] public global::pelvotro.pangolin.config.UpgradeType upgradeType = global::pelvotro.pangolin.config.UpgradeType.None;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int level = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int stars = 0;
	
		public UpgradeItem() {}
	
		/// <summary>
		/// Key 3 has no case, so it goes to Skip, and any data stored under it is dropped when this
		/// item is read.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.upgradeType = (pelvotro.pangolin.config.UpgradeType)(int)_input.ReadUint();
				break;
			case 2:
				this.level = _input.ReadInt();
				break;
			case 4:
				this.stars = _input.ReadInt();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (this.upgradeType != global::pelvotro.pangolin.config.UpgradeType.None) _output.Write(1, (uint)this.upgradeType);
			if (this.level != 0) _output.Write(2, this.level);
			if (this.stars != 0) _output.Write(4, this.stars);
		}
	}
}
