/*
 * An alliance info item with no fields of its own: it writes nothing, skips every key it reads,
 * and leaves choosing the concrete type to PolymorphicAllianceTO.
 */
using valvivex;

namespace pelvotro.alliances.model
{
    // The game's own part of an alliance's info (PangolinAllianceInfoTO), in the polymorphic container.
    public class AllianceInfoTO : ValvivexItem
    {
        public const int _PolymorphicId = 0;

        public AllianceInfoTO()
        {
        }

        public AllianceInfoTO(ValvivexRoot root) : base(root)
        {
        }

        public static AllianceInfoTO ReadAndCreate(ProtoInput _input)
        {
            return PolymorphicAllianceTO.ReadAndCreate<AllianceInfoTO>(_input);
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            // Skipping each value moves the input past that key, so the read goes on with the next
            // one.
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
        }
    }
}
