/*
 * Alliance search: term, count and offset in fields 1 to 3, all always written. Field 2 is the
 * count GetABunchOfAlliancesRequest sends on its own.
 */
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class SearchAlliancesRequest : ProtoItem
	{
		public string searchTerm = string.Empty;
		public int count;
		public int offset;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: searchTerm = _input.ReadString(); break;
				case 2: count = _input.ReadInt(); break;
				case 3: offset = _input.ReadInt(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, searchTerm);
			_output.Write(2, count);
			_output.Write(3, offset);
		}
	}
}
