/*
 * Holds one day's purchase totals as three ints under keys 1 to 3: a day number, cents spent and a
 * purchase count. Each is read with ReadIntZ and written with WriteZ, so both sides use the same
 * encoding. Write leaves out a field that is zero, and an absent key keeps its 0 initializer, so
 * zero reads back without being stored.
 */
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class PurchaseDayStat : ProtoItem {
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int UnixDay = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int UsdCentsSpent = 0;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int PurchasesCount = 0;
	
		public PurchaseDayStat() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.UnixDay = _input.ReadIntZ();
				break;
			case 2:
				this.UsdCentsSpent = _input.ReadIntZ();
				break;
			case 3:
				this.PurchasesCount = _input.ReadIntZ();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (this.UnixDay != 0) _output.WriteZ(1, this.UnixDay);
			if (this.UsdCentsSpent != 0) _output.WriteZ(2, this.UsdCentsSpent);
			if (this.PurchasesCount != 0) _output.WriteZ(3, this.PurchasesCount);
		}
	}
}
