using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms
{
	/// <summary>Extension of BatchResponse in torvinex.rpc</summary>
	public class BatchResponseHeader : ProtoItem
	{
		/// <summary>last login time of the request</summary>
		[DefaultValue(0f)]
		public ulong lastLoginTime = 0ul;
		/// <summary>authentication ticket</summary>
		[DefaultValue("")]
		public String authenticationTicket = string.Empty;

		/// <summary>Default constructor.</summary>
		public BatchResponseHeader()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1:
					// Read as an unsigned 64-bit value to match the field type.
					this.lastLoginTime = _input.ReadUlong();
					break;
				case 2:
					this.authenticationTicket = _input.ReadString();
					break;
				default:
					_input.Skip();
					break;
			}
		}

		/// <summary>Writes the data to the given output.</summary>
		/// <param name="_output">The output to write data to</param>
		public override void Write(ProtoOutput _output)
		{
            // A zero login time and an empty ticket are left off; the reader then keeps 0 and an
            // empty string.
            if (this.lastLoginTime != 0ul)
            {
                _output.Write(1, this.lastLoginTime);
            }
            if (!string.IsNullOrEmpty(this.authenticationTicket))
            {
                _output.Write(2, this.authenticationTicket);
            }
		}
	}
}
