using valvivex;

namespace pelvotro.alliances.model
{
	// Who a member (or a player asking to join) is, and the game's own part (PangolinAllianceMemberDataTO).
	public class AllianceMemberDataTO : ProtoItem
	{
		public string clide = string.Empty;
		public string name = string.Empty;
		public CustomAllianceMemberDataTO customData;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: clide = _input.ReadString(); break;
				case 2: name = _input.ReadString(); break;
				case 3: customData = CustomAllianceMemberDataTO.ReadAndCreate(_input); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, clide);
			_output.Write(2, name);
			if (customData != null)
			{
				_output.Write(3, customData);
			}
		}
	}
}
