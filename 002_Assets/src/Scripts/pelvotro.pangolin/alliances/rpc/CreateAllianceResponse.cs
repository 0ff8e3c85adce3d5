/*
 * Server's answer to creating an alliance: the new alliance in field 1, omitted on write while
 * null.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class CreateAllianceResponse : ProtoItem
	{
		public AllianceTO alliance;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: alliance = (AllianceTO)_input.ReadObject(typeof(AllianceTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (alliance != null) _output.Write(1, alliance);
		}
	}
}
