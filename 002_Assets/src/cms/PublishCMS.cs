using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms
{
	/// <summary>Request for the PublishCMS rpc</summary>
	public class PublishCMS : ProtoItem
	{
		/// <summary>new content to publish encrypted as a byte[]</summary>
		[DefaultValue(null)]
		public byte[] cmsContent;
		/// <summary>type of the content to publish</summary>
		[DefaultValue("")]
		public String cmsType = string.Empty;

		/// <summary>Default constructor.</summary>
		public PublishCMS()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key order is the reverse of declaration order: type uses key 1, content key 2.
			switch (_key)
			{
				case 1:
					this.cmsType = _input.ReadString();
					break;
				case 2:
					this.cmsContent = _input.ReadBytes();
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
			// Both fields are optional; an empty type and a null content are left off.
			if (!string.IsNullOrEmpty(this.cmsType))
			{
				_output.Write(1, this.cmsType);
			}
			if (this.cmsContent != null)
			{
				_output.Write(2, this.cmsContent);
			}
		}
	}
}
