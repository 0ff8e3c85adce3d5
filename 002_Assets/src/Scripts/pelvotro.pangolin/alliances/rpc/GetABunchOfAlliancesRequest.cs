using valvivex;

namespace pelvotro.alliances.rpc
{
	// Sent as a search (SearchAlliancesRequest) without a term: count is the search's field 2.
	public class GetABunchOfAlliancesRequest : ProtoItem
	{
		public int count;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 2: count = _input.ReadInt(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(2, count);
		}
	}
}
