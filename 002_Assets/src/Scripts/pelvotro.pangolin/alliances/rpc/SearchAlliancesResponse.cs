/*
 * Matching alliances in field 1, an empty array by default; GetABunchOfAlliancesResponse reads the
 * same field.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class SearchAlliancesResponse : ProtoItem
	{
		public AllianceTO[] alliances = new AllianceTO[0];

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: alliances = (AllianceTO[])_input.ReadObjects(typeof(AllianceTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (ProtoItem[])alliances);
		}
	}
}
