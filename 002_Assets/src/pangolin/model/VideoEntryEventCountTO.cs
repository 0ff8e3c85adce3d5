/*
 * Counts video events for one event template: how many happened today and when the cooldown
 * expires, in Unix seconds. The fields use keys 1 to 3. Write leaves out a zero count and a zero
 * expiry, and the second constructor passes a root to the ValvivexItem base.
 */
using System;
using valvivex;
using System.ComponentModel;

namespace pelvotro.pangolin.model {
	public class VideoEntryEventCountTO : ValvivexItem {
		/// <remarks>Defaults to: null.</remarks>
		[DefaultValue(null)] public string eventTemplate = null;
		/// <remarks>Defaults to: 0.</remarks>
		[DefaultValue(0)] public int dailyCount = 0;
		/// <remarks>Defaults to: 0L.</remarks>
		[DefaultValue(0L)] public long cooldownExpiryUnixSecs = 0L;
	
		public VideoEntryEventCountTO() {}

		public VideoEntryEventCountTO(ValvivexRoot root) : base(root) {}
	
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
			case 1:
				this.eventTemplate = _input.ReadString();
				break;
			case 2:
				this.dailyCount = _input.ReadInt();
				break;
			case 3:
				this.cooldownExpiryUnixSecs = _input.ReadLong();
				break;
			default:
				_input.Skip();
				break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			// Only the empty string is excluded here. eventTemplate starts as null, and that null
			// is not filtered by this check.
			if (this.eventTemplate != String.Empty) _output.Write(1, this.eventTemplate);
			if (this.dailyCount != 0) _output.Write(2, this.dailyCount);
			if (this.cooldownExpiryUnixSecs != 0L) _output.Write(3, this.cooldownExpiryUnixSecs);
		}
	}
}
