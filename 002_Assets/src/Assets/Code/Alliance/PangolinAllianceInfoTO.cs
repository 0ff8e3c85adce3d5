/*
 * Serializes alliance info with an extra logo string by wrapping its own field inside a
 * polymorphic envelope: a type-id field, then a nested content block, then the base class fields.
 * The _rwself flag switches ReadKey and Write between the outer envelope and the inner content, so
 * the nested read or write that comes back into this same object handles only the logo.
 */
using valvivex;

namespace pelvotro.pangolin.model
{
    public class PangolinAllianceInfoTO : pelvotro.alliances.model.AllianceInfoTO
    {

        public new const int _PolymorphicId = 101;

        /// <summary>
        /// True only while the nested content block is being read or written; it is set just before
        /// each nested call and cleared right after it.
        /// </summary>
        private bool _rwself = false;

        public string logo = string.Empty;


        public PangolinAllianceInfoTO() : base()
        {
        }

        public PangolinAllianceInfoTO(ValvivexRoot root) : base(root)
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                // Inside the content block key 1 carries the logo, and any other key is skipped so
                // unknown inner fields do not break the read.
                switch (_key)
                {
                    case 1:
                        logo = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else if (_key == ValvivexConstants.ReservedFieldNumberPolymorphicContent)
            {
                _rwself = true;
                _input.ReadObject(this);
                _rwself = false;
            }
            else
            {
                base.ReadKey(_key, _input);
            }
        }

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                // The order is fixed: the id tag first, then the nested content holding field 1,
                // then the base class fields.
                _output.Write(ValvivexConstants.ReservedFieldNumberPolymorphicId, _PolymorphicId);
                _rwself = true;
                _output.Write(ValvivexConstants.ReservedFieldNumberPolymorphicContent, this, true);
                _rwself = false;
                base.Write(_output);
            }
            else
            {
                _output.Write(1, logo);
            }
        }

    }
}
