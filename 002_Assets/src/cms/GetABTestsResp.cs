/*
 * A response message that carries A/B tests as repeated field 1. Unknown keys are skipped.
 */
using valvivex;
using pelvotro.cms.model;

namespace pelvotro.cms
{
	public class GetABTestsResp : ProtoItem
	{
		public ABTest[] abTests = new ABTest[0];

		public GetABTestsResp()
		{
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1:
					this.abTests = (ABTest[])_input.ReadObjects(typeof(ABTest));
					break;
				default:
					_input.Skip();
					break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			// A null array is left out of the output.
			if (this.abTests != null)
			{
				_output.Write(1, this.abTests);
			}
		}
	}
}
