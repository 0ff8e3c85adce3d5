using valvivex;

namespace pelvotro.alliances.model
{
	// The game's own part of an alliance's data (PangolinAllianceDataTO), in the polymorphic container.
	public class CustomAllianceDataTO : ValvivexItem
	{
		public const int _PolymorphicId = 0;

		public CustomAllianceDataTO() {}

		public CustomAllianceDataTO(ValvivexRoot root) : base(root) {}

		public static CustomAllianceDataTO ReadAndCreate(ProtoInput _input)
		{
			return PolymorphicAllianceTO.ReadAndCreate<CustomAllianceDataTO>(_input);
		}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			_input.Skip();
		}

		public override void Write(ProtoOutput _output)
		{
		}
	}
}
