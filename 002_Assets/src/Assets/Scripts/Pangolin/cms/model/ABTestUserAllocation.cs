using valvivex;
using System;

namespace pelvotro.cms.model
{
	/// <summary>Representation of a player’s A/B test participation details.
	/// There is no backend persistence for this information – that MUST be persisted on a client side.
	/// The client has complete freedom with AB tests count however the game backend hardcodes the gateway APIs to GetABTestsResp. </summary>
	public class ABTestUserAllocation : ProtoItem
	{
		/// <summary>unique A/B test ID</summary>
		public String abTestId = string.Empty;
		/// <summary>unique identifier of the variant the user has been allocated</summary>
		public String variantId = string.Empty;

		/// <summary>Default constructor.</summary>
		public ABTestUserAllocation()
		{
		}

		/// <summary>Merges the parameter ProtoItem into this instance.</summary>
		/// <param name="_key">The key to read.</param>
		/// <param name="_input">The reader object.</param>
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			// Unknown keys are skipped; a missing key leaves that id as an empty string.
			switch (_key)
			{
				case 1:
					this.abTestId = _input.ReadString();
					break;
				case 2:
					this.variantId = _input.ReadString();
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
			// Both ids are always written, even when empty, since the pair together names the
			// allocation.
			_output.Write(1, this.abTestId);
			_output.Write(2, this.variantId);
		}
	}
}
