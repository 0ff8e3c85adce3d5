using valvivex;
using System.ComponentModel;
using pelvotro.cms.model;

namespace pelvotro.cms
{
	/// <summary>The request body for the GetCMSMetaInfo rpc.</summary>
	public class GetCMSMetaInfoReq : ProtoItem
	{
		/// <summary>registration date of the player</summary>
		[DefaultValue(0L)]
		public long playerRegistrationDate = 0L;
		/// <summary>the array of cms meta infos</summary>
		public CMSMetaInfo[] clientCmsMetaInfos = new CMSMetaInfo[0];

		/// <summary>Default constructor.</summary>
		public GetCMSMetaInfoReq()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key order differs from declaration order: meta infos use key 1, the registration
			// date key 2.
			switch (_key)
			{
				case 1:
					this.clientCmsMetaInfos = (CMSMetaInfo[])_input.ReadObjects(typeof(CMSMetaInfo));
					break;
				case 2:
					this.playerRegistrationDate = _input.ReadLong();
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
			if (this.clientCmsMetaInfos != null)
			{
				_output.Write(1, this.clientCmsMetaInfos);
			}
			// A zero registration date is left off and reads back as 0.
			if (this.playerRegistrationDate != 0L)
			{
				_output.Write(2, this.playerRegistrationDate);
			}
		}
	}
}
