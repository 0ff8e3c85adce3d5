/*
 * Starts as an empty array, so a reply without field 1 gives zero alliances rather than null;
 * unknown fields are skipped.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	// Read from a search's answer (SearchAlliancesResponse): alliance is its field 1.
	public class GetABunchOfAlliancesResponse : ProtoItem
	{
		public AllianceTO[] alliance = new AllianceTO[0];

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: alliance = (AllianceTO[])_input.ReadObjects(typeof(AllianceTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (ProtoItem[])alliance);
		}
	}
}
