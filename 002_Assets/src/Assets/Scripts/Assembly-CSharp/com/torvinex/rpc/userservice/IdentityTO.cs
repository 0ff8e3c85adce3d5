/*
 * Wraps a single clide string under key 1; ReadKey keeps key 1 and skips every other key.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;

    public class IdentityTO : ProtoItem
    {
        public string clide = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_key != 1)
            {
                _input.Skip();
            }
            else
            {
                this.clide = _input.ReadString();
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Always written, even when empty, unlike the optional strings in the neighbouring
            // items.
            _output.Write(1, this.clide);
        }
    }
}
