using valvivex;
using System;

namespace pelvotro.cms
{
	/// <summary>Request for the GetCMS rpc</summary>
	public class GetCMSReq : ProtoItem
	{
		/// <summary>type of the content to request</summary>
		public String cmsType = string.Empty;

		/// <summary>Default constructor.</summary>
		public GetCMSReq()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key 1 carries the content type; every other key is skipped.
			switch (_key)
			{
				case 1:
					this.cmsType = _input.ReadString();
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
			// cmsType is always written, even when empty.
			_output.Write(1, this.cmsType);
		}
	}
}
