using valvivex;
using System.ComponentModel;

namespace pelvotro.rpc
{
	/// <summary>Server response for a client batch</summary>
	public class BatchResponse : ProtoItem
	{
		/// <summary>same as the request id</summary>
		public int id;
		/// <summary>timestamp on the server</summary>
		[DefaultValue(0L)]
		public long serverTime = 0L;
		/// <summary>holds the error of the batch</summary>
		[DefaultValue(null)]
		public RpcError error;
		/// <summary>holds the batch response header</summary>
		[DefaultValue(null)]
		public byte[] batchHeader;
		/// <summary>the array of responses</summary>
		public Response[] responses = new Response[0];

		/// <summary>Default constructor.</summary>
		public BatchResponse()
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
					this.serverTime = _input.ReadLong();
					break;
				case 3:
					// error stays null unless key 3 is present.
					this.error = (RpcError)_input.ReadObject(typeof(RpcError));
					break;
				case 4:
					this.batchHeader = _input.ReadBytes();
					break;
				case 5:
					this.responses = (Response[])_input.ReadObjects(typeof(Response));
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
            
			// A zero server time is left off and reads back as 0.
			if (this.serverTime != 0L)
			{
				_output.Write(2, this.serverTime);
			}

			if (this.error != null)
			{
				// Written with the same extra flag as Response.error; omitted entirely when null.
				_output.Write(3, this.error, true);
			}

			if (this.batchHeader != null)
			{
				_output.Write(4, this.batchHeader);
			}

			// A null response list is left off and reads back as an empty array.
			if (this.responses != null)
			{
				_output.Write(5, this.responses);
			}
		}
	}
}
