/*
 * Holds one step of a movement sequence as four float values, read from and written to keys 1 to
 * 4.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class MoveSequenceItem : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue(0f)]
		public float position = 0;
		[DefaultValue(0f)]
		public float distance = 0;
		[DefaultValue(0f)]
		public float stayDuration = 0;
		[DefaultValue(0f)]
		public float travelDuration = 0;
		public MoveSequenceItem() {
		}
		public MoveSequenceItem(valvivex.ValvivexRoot root) : base(root) {
		}
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 1:
				this.position = _input.ReadFloat();
				break;
			case 2:
				this.distance = _input.ReadFloat();
				break;
			case 3:
				this.stayDuration = _input.ReadFloat();
				break;
			case 4:
				this.travelDuration = _input.ReadFloat();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			// Each float is written only when it differs from its 0 default. The comparison is
			// exact, so -0f also counts as 0 and is omitted, while 0.0001f is written.
			if (this.position != 0) {
				_output.Write(1, this.position);
			}
			if (this.distance != 0) {
				_output.Write(2, this.distance);
			}
			if (this.stayDuration != 0) {
				_output.Write(3, this.stayDuration);
			}
			if (this.travelDuration != 0) {
				_output.Write(4, this.travelDuration);
			}
		}
	}
}
