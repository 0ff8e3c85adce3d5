/*
 * Stores eight long counters under keys 1 to 8. All of them are read with ReadLongZ and written
 * with WriteZ, so the encodings match. Write always emits the first five counters, while counters
 * six to eight are emitted only when they are non-zero. Because an absent key keeps the 0L
 * initializer, both paths read back the same value.
 */
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class UserCounters : ProtoItem {
		public long accum1 = 0L;
		public long accum2 = 0L;
		public long accum3 = 0L;
		public long accum4 = 0L;
		public long accum5 = 0L;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long accum6 = 0L;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long accum7 = 0L;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long accum8 = 0L;
	
		public UserCounters() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.accum1 = _input.ReadLongZ();
				break;
			case 2:
				this.accum2 = _input.ReadLongZ();
				break;
			case 3:
				this.accum3 = _input.ReadLongZ();
				break;
			case 4:
				this.accum4 = _input.ReadLongZ();
				break;
			case 5:
				this.accum5 = _input.ReadLongZ();
				break;
			case 6:
				this.accum6 = _input.ReadLongZ();
				break;
			case 7:
				this.accum7 = _input.ReadLongZ();
				break;
			case 8:
				this.accum8 = _input.ReadLongZ();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			// These five writes have no zero check, so a zero counter is still encoded.
			_output.WriteZ(1, this.accum1);
			_output.WriteZ(2, this.accum2);
			_output.WriteZ(3, this.accum3);
			_output.WriteZ(4, this.accum4);
			_output.WriteZ(5, this.accum5);
			// Skipping zero here gives the same value on read back, because the missing key leaves
			// accum6 at 0L.
			if (this.accum6 != 0L) _output.WriteZ(6, this.accum6);
			if (this.accum7 != 0L) _output.WriteZ(7, this.accum7);
			if (this.accum8 != 0L) _output.WriteZ(8, this.accum8);
		}
	}
}
