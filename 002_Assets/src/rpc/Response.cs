using valvivex;
using System.ComponentModel;

namespace pelvotro.rpc
{
	/// <summary>The response header</summary>
	public class Response : ProtoItem
	{
		/// <summary>same as the request id</summary>
		public int id;
		/// <summary>response header</summary>
		[DefaultValue(null)]
		public byte[] header;
		/// <summary>type of the response</summary>
		public int rpcType;
		/// <summary>Error object, could be null</summary>
		[DefaultValue(null)]
		public RpcError error;
		/// <summary>The rpc's response as a serialized byte[]</summary>
		[DefaultValue(null)]
		public byte[] body;

		/// <summary>Default constructor.</summary>
		public Response()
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
					this.id = _input.ReadInt();
					break;
				case 2:
					this.header = _input.ReadBytes();
					break;
				case 3:
					this.rpcType = _input.ReadInt();
					break;
				case 4:
					// error stays null unless key 4 is present.
					this.error = (RpcError)_input.ReadObject(typeof(RpcError));
					break;
				case 5:
					this.body = _input.ReadBytes();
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
			// id is always written, 0 included.
			_output.Write(1, this.id);
			if (this.header != null)
			{
				_output.Write(2, this.header);
			}
			// rpcType is always written, 0 included.
			_output.Write(3, this.rpcType);
			if (this.error != null)
			{
				_output.Write(4, this.error, true);
			}
			// A null body is left off and reads back as null.
			if (this.body != null)
			{
				_output.Write(5, this.body);
			}
		}
	}
}
