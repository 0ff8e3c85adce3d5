/*
 * Carries one purchase attempt (store type, chest id, timestamp and SKU) as keyed fields 1 to 4,
 * which ReadKey decodes and Write encodes. Unlike the other records here, Write emits all four
 * fields every time, even empty strings and a zero timestamp.
 */
using valvivex;

namespace pelvotro.pangolin.model {
	public class PurchaseAttemptTO : ProtoItem {
		public StoreType storeType;
		public string inAppPurchaseChestId = "";
		public long timestamp = 0L;
		public string sku = "";
	
		public PurchaseAttemptTO() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				// The value is read as unsigned and cast through int to StoreType, and a C# enum
				// cast does no range check, so an undefined number is kept as it is.
				this.storeType = (pelvotro.pangolin.model.StoreType)(int)_input.ReadUint();
				break;
			case 2:
				this.inAppPurchaseChestId = _input.ReadString();
				break;
			case 3:
				this.timestamp = _input.ReadLong();
				break;
			case 4:
				this.sku = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			_output.Write(1, (uint)this.storeType);
			_output.Write(2, this.inAppPurchaseChestId);
			_output.Write(3, this.timestamp);
			_output.Write(4, this.sku);
		}
	}
}
