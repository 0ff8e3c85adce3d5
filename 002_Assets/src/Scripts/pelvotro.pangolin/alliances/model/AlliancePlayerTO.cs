using valvivex;

namespace pelvotro.alliances.model
{
	// The player who creates an alliance; the game adds its own part (PangolinAlliancePlayerTO) in the polymorphic container.
	public class AlliancePlayerTO : ValvivexItem
	{
		public string clide = string.Empty;
		public string name = string.Empty;

		public AlliancePlayerTO() {}

		public AlliancePlayerTO(ValvivexRoot root) : base(root) {}

		public static AlliancePlayerTO ReadAndCreate(ProtoInput _input)
		{
			return PolymorphicAllianceTO.ReadAndCreate<AlliancePlayerTO>(_input);
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: clide = _input.ReadString(); break;
				case 2: name = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, clide);
			_output.Write(2, name);
		}
	}
}
