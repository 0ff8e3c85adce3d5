/*
 * Client-to-server message header that reads and writes itself as keyed proto fields. ReadKey is
 * called once for each incoming key and stores the value in the matching field, skipping unknown
 * keys. Write emits the same keys, 1 to 9, in ascending order and leaves out fields that still
 * hold their default.
 */
using System;
using System.ComponentModel;
using System.Security;
using valvivex;
using pelvotro.pangolin.model;
namespace pelvotro.network.proto
{
	public class ClientServerMessageHeader : ProtoItem
	{
        [DefaultValue(false)]
        public bool ignoreMaintenance;

		[DefaultValue(0)]
		public int shard;

		[DefaultValue("")]
		public String version = "";

		public String service = "";

		public String tokenid = "";

		[DefaultValue("")]
		public String authentication = "";

		[DefaultValue(false)]
		public Boolean supportsCompression = false;
        
        [DefaultValue(Platform.NA)]
		public Platform platform = Platform.NA;

		[DefaultValue("")]
		public String clide = "";
		
		/// <summary>
		/// These keys must match the ones in Write. Any other key is skipped, so fields this class
		/// does not know about keep their initial values.
		/// </summary>
		protected override void ReadKey(int _key, ProtoInput _input) {
			switch (_key) {
				case 1 :
					this.version = _input.ReadString();
					break;
				case 2 :
					this.service = _input.ReadString();
					break;
				case 3 :
					this.tokenid = _input.ReadString();
					break;
				case 4 :
					this.authentication = _input.ReadString();
					break;
                case 5:
                    this.ignoreMaintenance = _input.ReadBool();
                    break;
				case 6 :
					this.supportsCompression = _input.ReadBool();
					break;
				case 7 :
					// The platform travels as an unsigned integer and is cast straight to
					// Platform.
					this.platform = (Platform) _input.ReadUint();
					break;
				case 8 :
					this.shard = _input.ReadInt();
					break;
				case 9 :
					this.clide = _input.ReadString();
					break;
				default :
					_input.Skip();
					break;
			}
		}
		
		/// <summary>
		/// Only service (key 2) and tokenid (key 3) are written every time. For example, a header
		/// with just those set serializes as two fields, and a reader then leaves the others at
		/// their defaults.
		/// </summary>
		public override void Write(ProtoOutput _output) {
			if (!String.IsNullOrEmpty(this.version)) {
				_output.Write(1u, this.version);
			}
			_output.Write(2u, this.service);
			_output.Write(3u, this.tokenid);
			if (!String.IsNullOrEmpty(this.authentication)) {
				_output.Write(4u, this.authentication);
			}
            if (this.ignoreMaintenance)
            {
                _output.Write(5u, this.ignoreMaintenance);
            }
			if (this.supportsCompression) {
				_output.Write(6u, this.supportsCompression);
			}
			if (this.platform != Platform.NA) {
				_output.Write(7u, (uint)this.platform);
			}
			if (this.shard != 0) {
				_output.Write(8u, this.shard);
			}
			if (!String.IsNullOrEmpty(this.clide)) {
				_output.Write(9u, this.clide);
			}
		}
	}
}
