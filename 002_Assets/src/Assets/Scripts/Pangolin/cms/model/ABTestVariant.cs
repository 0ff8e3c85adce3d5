using valvivex;
using System;

namespace pelvotro.cms.model
{
	/// <summary>A/B test variant</summary>
	public class ABTestVariant : ProtoItem
	{
		/// <summary>unique variant ID within the A/B test</summary>
		public String id = string.Empty;
		/// <summary>A/B test variant description; for CMS messages, names, etc.</summary>
		public String description = string.Empty;
		/// <summary>variant percentage assigned to the players</summary>
		public uint percent = 25u;
		/// <summary>variant modification rules</summary>
		public ABTestDiff[] diffs = new ABTestDiff[0];

		/// <summary>Default constructor.</summary>
		public ABTestVariant()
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
					this.id = _input.ReadString();
					break;
				case 2:
					this.description = _input.ReadString();
					break;
				case 3:
					// percent keeps its default of 25 when key 3 is absent; no range check is
					// made, so any value read is kept.
					this.percent = _input.ReadUint();
					break;
				case 4:
					this.diffs = (ABTestDiff[])_input.ReadObjects(typeof(ABTestDiff));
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
			_output.Write(1, this.id);
			_output.Write(2, this.description);
			// percent is always written, so a 0 survives the round trip instead of falling back to
			// 25.
			_output.Write(3, this.percent);
			// A null array leaves key 4 off and reads back as an empty array.
			if (this.diffs != null)
			{
				_output.Write(4, this.diffs);
			}
		}
	}
}
