/*
 * Describes a test on a stat: which stat, the comparison, its scope, the amount to compare against
 * and an optional target id. Enum fields travel as unsigned integers under keys 5, 7, 8, 9 and 10,
 * and ReadKey skips any other key number.
 */
using valvivex;
using JsonFx.Json;

namespace pelvotro.pangolin.config {
	public class StatCondition : ValvivexItem {
		[System.ComponentModel.DefaultValue(StatType.None)]
		public StatType Stat = StatType.None;
		
		[System.ComponentModel.DefaultValue(EqualityType.EqualTo)]
		public EqualityType Test = EqualityType.EqualTo;
		
		[System.ComponentModel.DefaultValue(StatScopeType.Global)]
		public StatScopeType Scope = StatScopeType.Global;
		
		[System.ComponentModel.DefaultValue(0L)]
		public long Amount = 0L;
		
		/// <summary>
		/// If the scope is story, game, mg or set to match a configuration,
		/// the id field will hold that targeted value
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		public string Id = string.Empty;
		

	
		public StatCondition() {
		}
	
		public StatCondition(ValvivexRoot root) : base(root) {
		}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch(_key) {
			case 5:
				Stat = (StatType)_input.ReadUint ();
				break;
			case 7:
				Test = (EqualityType)_input.ReadUint ();
				break;
			case 8:
				Scope = (StatScopeType)_input.ReadUint ();
				break;
			case 9:
				Amount = _input.ReadLong ();
				break;
			case 10:
				Id = _input.ReadString ();
				break;
			default:
				_input.Skip ();
				break;
			}
		}
	
		/// <summary>
		/// Each field is written only if it differs from its default. For example, Test EqualTo and
		/// Scope Global emit nothing for keys 7 and 8, and the reader's initializers restore those
		/// values.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			if (Stat != StatType.None)
				_output.Write (5, (uint)Stat);
			if (Test != EqualityType.EqualTo)
				_output.Write (7, (uint)Test);
			if (Scope != StatScopeType.Global)
				_output.Write (8, (uint)Scope);
			if (Amount != 0)
				_output.Write (9, Amount);
			if (!string.IsNullOrEmpty(Id))
				_output.Write (10, Id);
		}
	}
}
