/*
 * Holds a name and value string pair under keys 2 and 3. On read, key 1 and any other key are
 * skipped; on write, empty strings are omitted.
 */
namespace pelvotro.pangolin.config {
	using System.ComponentModel;
	using JsonFx.Json;
	using valvivex;

	public class NotificationParameter : valvivex.ValvivexItem {
		//
		// Public Fields (properties backed by storage fields)
		//
		[DefaultValue("")]
		public string name = string.Empty;
		[DefaultValue("")]
		public string value = string.Empty;
		public NotificationParameter() {
		}
		public NotificationParameter(valvivex.ValvivexRoot root) : base(root) {
		}
		//
		// Protected Methods
		//
		protected override void ReadKey(int _key, valvivex.ProtoInput _input) {
			switch (_key) {
			case 2:
				this.name = _input.ReadString();
				break;
			case 3:
				this.value = _input.ReadString();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(valvivex.ProtoOutput _output) {
			if (!string.IsNullOrEmpty(this.name)) {
				_output.Write(2, this.name);
			}
			if (!string.IsNullOrEmpty(this.value)) {
				_output.Write(3, this.value);
			}
		}
	}
}
