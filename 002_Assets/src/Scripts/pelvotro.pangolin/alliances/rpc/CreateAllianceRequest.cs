/*
 * Request to create an alliance: its data in field 1, its type as an int in field 2, the creating
 * player in field 3; null objects are left out.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class CreateAllianceRequest : ProtoItem
	{
		public AllianceDataTO info;
		public AllianceType type;
		public AlliancePlayerTO player;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: info = (AllianceDataTO)_input.ReadObject(typeof(AllianceDataTO)); break;
				case 2: type = (AllianceType)_input.ReadInt(); break;
				// Read through PolymorphicAllianceTO, so a subclass with a known id is created.
				case 3: player = AlliancePlayerTO.ReadAndCreate(_input); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (info != null) _output.Write(1, info);
			_output.Write(2, (int)type);
			if (player != null) _output.Write(3, player);
		}
	}
}
