/*
 * System message with a text and an expiry value. Both are read by key (1 and 2, with other keys
 * skipped), and Write always writes both.
 */
using System;
using System.Security;
using valvivex;
namespace pelvotro.network.proto
{
	public class SystemMessageTO : ProtoItem
	{
        public String text = "";
		
		public long expiry;
		
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1 :
					this.text = (String) _input.ReadString();
					break;
				case 2 :
					this.expiry = _input.ReadLong();
					break;
				default :
					_input.Skip();
					break;
			}
		}
		
		public override void Write(ProtoOutput _output) {
			_output.Write(1u, this.text);
			_output.Write(2u, this.expiry);
		}
	}
}
