/*
 * A request message with no fields. Reading skips every key, and Write emits nothing.
 */
using valvivex;

namespace pelvotro.cms
{
	public class GetABTestsReq : ProtoItem
	{
		public GetABTestsReq()
		{
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				default:
					_input.Skip();
					break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
		}
	}
}
