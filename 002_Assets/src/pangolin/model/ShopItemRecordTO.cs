/*
 * Records one shop item that was shown: its id, a chest index, the date it was shown and whether
 * it was removed because it was bought. Write leaves out empty, zero and false values. Keys 1 to 4
 * each use a matching reader and writer, so values round-trip.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class ShopItemRecordTO : ProtoItem {
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string shopItemId = "";
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int chestIndex = 0;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long showDate = 0L;
		/// <remarks>Defaults to: false.</remarks>
		[DefaultValue(false)] public bool removedBecausePurchased = false;
	
		public ShopItemRecordTO() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.shopItemId = _input.ReadString();
				break;
			case 2:
				// chestIndex is the only Z-encoded field here, paired with WriteZ at key 2.
				// Reading it with plain ReadInt would not decode the same value.
				this.chestIndex = _input.ReadIntZ();
				break;
			case 3:
				this.showDate = _input.ReadLong();
				break;
			case 4:
				this.removedBecausePurchased = _input.ReadBool();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (!String.IsNullOrEmpty(this.shopItemId)) _output.Write(1, this.shopItemId);
			if (this.chestIndex != 0) _output.WriteZ(2, this.chestIndex);
			if (this.showDate != 0L) _output.Write(3, this.showDate);
			// Only true is written, and an absent key 4 leaves the false initializer in place.
			if (this.removedBecausePurchased != false) _output.Write(4, this.removedBecausePurchased);
		}
	}
}
