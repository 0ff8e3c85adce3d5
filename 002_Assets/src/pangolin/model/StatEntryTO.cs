/*
 * Pairs a StatType with a long amount. Stat uses key 1 and Amount uses key 3. Key 2 is not in the
 * switch, so it falls to Skip. Write leaves out Stat when it is None and Amount when it is zero.
 */
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class StatEntryTO : ProtoItem {
		/// <remarks>Defaults to: None.</remarks>
		[DefaultValue(global::pelvotro.pangolin.config.StatType.None)] public global::pelvotro.pangolin.config.StatType Stat = global::pelvotro.pangolin.config.StatType.None;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long Amount = 0L;
	
		public StatEntryTO() {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				// The value is read as unsigned and cast through int to StatType without a range
				// check.
				this.Stat = (pelvotro.pangolin.config.StatType)(int)_input.ReadUint();
				break;
			case 3:
				this.Amount = _input.ReadLong();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			if (this.Stat != global::pelvotro.pangolin.config.StatType.None) _output.Write(1, (uint)this.Stat);
			if (this.Amount != 0L) _output.Write(3, this.Amount);
		}
	}
}
