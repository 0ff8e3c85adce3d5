using valvivex;
using pelvotro.cms.model;

namespace pelvotro.cms
{
	/// <summary>Response for the GetCMSMetaInfoReq RPC</summary>
	public class GetCMSMetaInfoResp : ProtoItem
	{
		/// <summary>cms meta infos</summary>
		public CMSMetaInfo[] serverCmsMetaInfos = new CMSMetaInfo[0];

		/// <summary>
		/// Variant allocations sent under key 2; when absent the array stays empty.
		/// </summary>
		public ABTestUserAllocation[] abTestUserAllocation = new ABTestUserAllocation[0];

		/// <summary>Default constructor.</summary>
		public GetCMSMetaInfoResp()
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
					this.serverCmsMetaInfos = (CMSMetaInfo[])_input.ReadObjects(typeof(CMSMetaInfo));
					break;
				case 2:
					this.abTestUserAllocation = (ABTestUserAllocation[])_input.ReadObjects(typeof(ABTestUserAllocation));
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
			// Each null list is left off; the reader keeps an empty default array for it.
			if (this.serverCmsMetaInfos != null)
			{
				_output.Write(1, this.serverCmsMetaInfos);
			}
			if (this.abTestUserAllocation != null)
			{
				_output.Write(2, this.abTestUserAllocation);
			}
		}
	}
}
