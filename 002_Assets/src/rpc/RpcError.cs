using valvivex;
using System;

namespace pelvotro.rpc
{
	/// <summary>Generic error for the RPC model. These are gateway level errors not game errors</summary>
	public class RpcError : ProtoItem
	{
		/// <summary>business logic error code</summary>
		public int code;
		/// <summary>human readable error</summary>
		public String message = string.Empty;

		/// <summary>Default constructor.</summary>
		public RpcError()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// A missing key leaves code at 0 and message empty; every other key is skipped.
			switch (_key)
			{
				case 1:
					this.code = _input.ReadInt();
					break;
				case 2:
					this.message = _input.ReadString();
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
			// Both fields are always written, a 0 code and an empty message included.
			_output.Write(1, this.code);
			_output.Write(2, this.message);
		}
	}
}
