using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms
{
	/// <summary>Response for the GetCMS RPC</summary>
	public class GetCMSResp : ProtoItem
	{
		/// <summary>the content encrypted as a byte[]</summary>
		[DefaultValue(null)]
		public byte[] payload;
		/// <summary>sha512 of the content</summary>
		[DefaultValue("")]
		public String checksum = string.Empty;

		/// <summary>Default constructor.</summary>
		public GetCMSResp()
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
					// payload stays null until key 1 is read.
					this.payload = _input.ReadBytes();
					break;
				case 2:
					this.checksum = _input.ReadString();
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
			// A null payload and an empty checksum are both left off; the reader then keeps null
			// and an empty string.
			if (this.payload != null)
			{
				_output.Write(1, this.payload);
			}
            if (!string.IsNullOrEmpty(this.checksum))
            {
                _output.Write(2, this.checksum);
            }
		}
	}
}
