using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.rpc
{
	/// <summary>Holds the client batch requests that will be answered by the gateway</summary>
	public class BatchRequest : ProtoItem
	{
		/// <summary>id of the batch request</summary>
		public int id;
		/// <summary>unique client generated key for different instances</summary>
		[DefaultValue(0L)]
		public long timestamp = 0L;
		/// <summary>holds the batch header</summary>
		[DefaultValue(null)]
		public byte[] batchHeader;
		/// <summary>the client version</summary>
		[DefaultValue("")]
		public String clientVersion = string.Empty;
		/// <summary>the array of requests</summary>
		public Request[] requests = new Request[0];
		/// <summary>the authentication ticket</summary>
		[DefaultValue("")]
		public String authenticationTicket = string.Empty;

		/// <summary>Default constructor.</summary>
		public BatchRequest()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key numbers follow their own order: id 1, clientVersion 2, timestamp 3, batchHeader
			// 4, requests 5, ticket 6.
			switch (_key)
			{
				case 1:
					this.id = _input.ReadInt();
					break;
				case 2:
					this.clientVersion = _input.ReadString();
					break;
				case 3:
					this.timestamp = _input.ReadLong();
					break;
				case 4:
					// Holds the serialized header bytes; stays null when key 4 is absent.
					this.batchHeader = _input.ReadBytes();
					break;
				case 5:
					this.requests = (Request[])_input.ReadObjects(typeof(Request));
					break;
				case 6:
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
			// id is always written, 0 included.
			_output.Write(1, this.id);
            if (!string.IsNullOrEmpty(this.clientVersion))
            {
                _output.Write(2, this.clientVersion);
            }
            // A zero timestamp is left off and reads back as 0.
            if (this.timestamp != 0L)
            {
                _output.Write(3, this.timestamp);
            }
			if (this.batchHeader != null)
			{
				_output.Write(4, this.batchHeader);
			}
			// A null request list is left off and reads back as an empty array.
			if (this.requests != null)
			{
				_output.Write(5, this.requests);
			}
			// An empty ticket is left off, as is an empty client version.
			if (!string.IsNullOrEmpty(this.authenticationTicket))
			{
				_output.Write(6, this.authenticationTicket);
			}
		}
	}
}
