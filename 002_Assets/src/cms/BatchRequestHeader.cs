using valvivex;

namespace pelvotro.cms
{
	/// <summary>extension for the BatchRequest in torvinex.rpc</summary>
	public class BatchRequestHeader : ProtoItem
	{
		/// <summary>Default constructor.</summary>
		public BatchRequestHeader()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// This header carries no fields: every incoming key is skipped and Write emits
			// nothing.
			switch (_key)
			{
				default:
					_input.Skip();
					break;
			}
		}

		/// <summary>Writes the data to the given output.</summary>
		/// <param name="_output">The output to write data to</param>
		public override void Write(ProtoOutput _output)
		{
		}
	}
}
