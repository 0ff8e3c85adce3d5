using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms
{
	/// <summary>Header information added to request processed by the gateway</summary>
	public class RequestHeader : ProtoItem
	{
		/// <summary>The client version of the request</summary>
		[DefaultValue("")]
		public String clientVersion = string.Empty;

		/// <summary>Default constructor.</summary>
		public RequestHeader()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key 1 carries the client version; every other key is skipped.
			switch (_key)
			{
				case 1:
					this.clientVersion = _input.ReadString();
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
			// An empty or null version is left off, so the reader keeps an empty string.
			if (!string.IsNullOrEmpty(this.clientVersion))
			{
				_output.Write(1, this.clientVersion);
			}
		}
	}
}
