/*
 * Server-to-client message header, read and written as keyed proto fields 1 to 9. It carries a
 * version, a timestamp and a token, an optional VersionInfoTO, a gateway status, a list of
 * SystemMessageTO entries, a compression flag, and a redirect host and port.
 */
using System;
using System.ComponentModel;
using System.Security;
using valvivex;
namespace pelvotro.network.proto
{
	public class ServerClientMessageHeader : ProtoItem
	{
        public String version = "";
		
		public long timestamp;
		
		public String tokenid = "";
		
		[DefaultValue(null)]
		public VersionInfoTO newversion;
		
		[DefaultValue(GatewayStatus.GW_OK)]
		public GatewayStatus status = GatewayStatus.GW_OK;

		/// <summary>
		/// Starts as an empty array, so a header without key 6 still gives a non-null messages
		/// list.
		/// </summary>
		public SystemMessageTO[] messages = new SystemMessageTO[0];

		[DefaultValue(false)]
		public Boolean compressed = false;
		
		[DefaultValue("")]
		public String redirectHost = "";
		
		[DefaultValue(0)]
		public int redirectPort = 0;
		
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1 :
                    this.version = (String) _input.ReadString();
                    break;
				case 2 :
					this.timestamp = _input.ReadLong();
					break;
				case 3 :
					this.tokenid = _input.ReadString();
					break;
				case 4 :
					// Nested objects are read through ReadObject and ReadObjects with their type,
					// then cast to the field type.
					this.newversion = (VersionInfoTO) _input.ReadObject(typeof(VersionInfoTO));
					break;
				case 5 :
					this.status = (GatewayStatus) _input.ReadUint();
					break;
				case 6 :
					this.messages = (SystemMessageTO[]) _input.ReadObjects(typeof(SystemMessageTO));
					break;
				case 7 :
					this.compressed = _input.ReadBool();
					break;
				case 8 :
					this.redirectHost = _input.ReadString();
					break;
				case 9 :
					this.redirectPort = _input.ReadInt();
					break;
				default :
					_input.Skip();
					break;
			}
		}
		
		/// <summary>
		/// Keys 1 to 3 are written every time, and the rest only when they differ from their
		/// defaults. The exception is messages, which is written whenever it is not null, including
		/// when it is an empty array.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			_output.Write(1u, this.version);
			_output.Write(2u, this.timestamp);
			_output.Write(3u, this.tokenid);
			if (this.newversion != null) {
				_output.Write(4u, (ProtoItem)this.newversion, true);
			}
			if (this.status != GatewayStatus.GW_OK) {
				_output.Write(5u, (uint)this.status);
			}
			if (this.messages != null) {
				_output.Write(6u, (ProtoItem[])this.messages);
			}
			if (this.compressed) {
				_output.Write(7u, this.compressed);
			}
			if (!String.IsNullOrEmpty(this.redirectHost)) {
				_output.Write(8u, this.redirectHost);
			}
			if (this.redirectPort != 0) {
				_output.Write(9u, this.redirectPort);
			}
		}
	}
}
