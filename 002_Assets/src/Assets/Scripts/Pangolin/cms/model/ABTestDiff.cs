using valvivex;
using System;
using System.ComponentModel;

namespace pelvotro.cms.model
{
	/// <summary>A/B test variant modification representation.
	/// These rules affect model merge: in the merge operation the original model specified in the A/B test has to exist otherwise the merge operation will fail.</summary>
	public class ABTestDiff : ProtoItem
	{
		/// <summary>field path within the model (e.g. CMSMetaInfo.contentUrl)</summary>
		public String fieldPath = string.Empty;
		/// <summary>new value of a specified field</summary>
		public String value = string.Empty;
		/// <summary>scope of the model</summary>
		[DefaultValue("")]
		public String schemaScope = string.Empty;

		/// <summary>Default constructor.</summary>
		public ABTestDiff()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key 3 may be absent, in which case schemaScope stays empty.
			switch (_key)
			{
				case 1:
					this.fieldPath = _input.ReadString();
					break;
				case 2:
					this.value = _input.ReadString();
					break;
				case 3:
					this.schemaScope = _input.ReadString();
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
			// fieldPath and value are always written, even when empty.
			_output.Write(1, this.fieldPath);
			_output.Write(2, this.value);
            // Null and empty scope are both left off, so both read back as an empty string.
            if (!string.IsNullOrEmpty(this.schemaScope))
            {
                _output.Write(3, this.schemaScope);
            }
		}
	}
}
