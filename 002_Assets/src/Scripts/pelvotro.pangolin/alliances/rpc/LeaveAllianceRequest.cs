/*
 * Request to leave an alliance, naming it by id in field 1; any other field is skipped when read.
 */
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class LeaveAllianceRequest : ProtoItem
	{
		public string allianceId = string.Empty;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: allianceId = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, allianceId);
		}
	}
}
