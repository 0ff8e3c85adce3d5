/*
 * Request to change an alliance's description: the alliance id in field 1 and the new text in
 * field 2, both always written and empty by default.
 */
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class UpdateAllianceDescriptionRequest : ProtoItem
	{
		public string allianceId = string.Empty;
		public string description = string.Empty;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: allianceId = _input.ReadString(); break;
				case 2: description = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, allianceId);
			_output.Write(2, description);
		}
	}
}
