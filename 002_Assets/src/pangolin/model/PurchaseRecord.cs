/*
 * Tracks purchases of one shop item: its id, how many times it was bought, the last purchase
 * timestamp and the record kind, under keys 1 to 4. Write omits empty strings and zero values, and
 * ReadKey sets only the keys present, so omitted fields keep their initializers when read back.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class PurchaseRecord : ProtoItem {
		/// <remarks>Defaults to: "".</remarks>
		[DefaultValue("")] public string ShopItemId = "";
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int PurchaseCount = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0L)] public long LastPurchaseTs = 0L;
		/// <remarks>Defaults to: ShopItemId.</remarks>
		[DefaultValue(global::pelvotro.pangolin.config.PurchaseRecordType.ShopItemId)] public global::pelvotro.pangolin.config.PurchaseRecordType RecordItemType;
	
		public PurchaseRecord() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.ShopItemId = _input.ReadString();
				break;
			case 2:
				// Unlike the counts in PurchaseDayStat, this count uses plain ReadInt, which
				// matches the plain Write at key 2; changing only one side would break reading
				// back.
				this.PurchaseCount = _input.ReadInt();
				break;
			case 3:
				this.LastPurchaseTs = _input.ReadLong();
				break;
			case 4:
				// The unsigned value is cast through int to PurchaseRecordType with no range
				// check, and Write casts it back to uint.
				this.RecordItemType = (pelvotro.pangolin.config.PurchaseRecordType)(int)_input.ReadUint();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (!String.IsNullOrEmpty(this.ShopItemId)) _output.Write(1, this.ShopItemId);
			if (this.PurchaseCount != 0) _output.Write(2, this.PurchaseCount);
			if (this.LastPurchaseTs != 0L) _output.Write(3, this.LastPurchaseTs);
			// RecordItemType has no initializer, so a new record holds the enum's zero value, and
			// Write skips exactly that value.
			if (this.RecordItemType != 0) _output.Write(4, (uint)this.RecordItemType);
		}
	}
}
