using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms.model
{
	/// <summary>Content meta info</summary>
	public class CMSMetaInfo : ProtoItem
	{
		/// <summary>type of the content</summary>
		public String type = string.Empty;
		/// <summary>latest version of the content</summary>
		[DefaultValue("")]
		public String version = string.Empty;
		/// <summary>sha512 of the latest version</summary>
		[DefaultValue("")]
		public String checksum = string.Empty;
		/// <summary>download url of the patch if it exist</summary>
		[DefaultValue("")]
		public String patchUrl = string.Empty;
		/// <summary>download url of the content see version to pick the proper url</summary>
		[DefaultValue("")]
		public String contentUrl = string.Empty;
		/// <summary>A/B test variant</summary>
		[DefaultValue("")]
		public String variant = string.Empty;

		/// <summary>Default constructor.</summary>
		public CMSMetaInfo()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Keys are not contiguous: variant uses 7, and every other unlisted key is skipped.
			switch (_key)
			{
				case 1:
					this.type = _input.ReadString();
					break;
				case 2:
					this.version = _input.ReadString();
					break;
				case 3:
					this.checksum = _input.ReadString();
					break;
				case 4:
					this.patchUrl = _input.ReadString();
					break;
				case 5:
					this.contentUrl = _input.ReadString();
					break;
				case 7:
					this.variant = _input.ReadString();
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
			// type is always written; the other fields go out only when non-empty, so null and
			// empty both read back as an empty string.
			_output.Write(1, this.type);
            if (!string.IsNullOrEmpty(this.version))
            {
                _output.Write(2, this.version);
            }
            if (!string.IsNullOrEmpty(this.checksum))
            {
                _output.Write(3, this.checksum);
            }
            if (!string.IsNullOrEmpty(this.patchUrl))
            {
                _output.Write(4, this.patchUrl);
            }
            if (!string.IsNullOrEmpty(this.contentUrl))
            {
                _output.Write(5, this.contentUrl);
            }
            if (!string.IsNullOrEmpty(this.variant))
            {
                _output.Write(7, this.variant);
            }
		}
	}
}
