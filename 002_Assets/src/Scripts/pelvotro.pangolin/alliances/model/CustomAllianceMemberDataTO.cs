using valvivex;

namespace pelvotro.alliances.model
{
	// The game's own part of a member's data (PangolinAllianceMemberDataTO), in the polymorphic container.
	public class CustomAllianceMemberDataTO : ValvivexItem
	{
		public const int _PolymorphicId = 0;

		public CustomAllianceMemberDataTO() {}

		public CustomAllianceMemberDataTO(ValvivexRoot root) : base(root) {}

		public static CustomAllianceMemberDataTO ReadAndCreate(ProtoInput _input)
		{
			return PolymorphicAllianceTO.ReadAndCreate<CustomAllianceMemberDataTO>(_input);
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
