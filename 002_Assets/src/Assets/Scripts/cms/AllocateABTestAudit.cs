using valvivex;
using pelvotro.cms.model;

namespace pelvotro.cms
{
	/// <summary>Audit event to save AB test allocation in the Audit table on the player Audit graph</summary>
	public class AllocateABTestAudit : ProtoItem
	{
		/// <summary>AB test allocations</summary>
		public ABTestUserAllocation[] allocation = new ABTestUserAllocation[0];

		/// <summary>Default constructor.</summary>
		public AllocateABTestAudit()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Key 1 holds the allocation list; every other key is skipped.
			switch (_key)
			{
				case 1:
					this.allocation = (ABTestUserAllocation[])_input.ReadObjects(typeof(ABTestUserAllocation));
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
			// A null list leaves key 1 off, and the reader keeps its empty default array.
			if (this.allocation != null)
			{
				_output.Write(1, this.allocation);
			}
		}
	}
}
