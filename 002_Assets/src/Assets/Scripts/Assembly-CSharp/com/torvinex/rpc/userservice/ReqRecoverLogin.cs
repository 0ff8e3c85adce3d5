/*
 * Writes and reads the recovery request as one string under key 1.
 */
namespace pelvotro.rpc.userservice {
    using valvivex;

    /// <summary>Asks for the account a recovery code names.</summary>
    public class ReqRecoverLogin : ProtoItem
    {
        public string recoveryCode = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_key != 1)
            {
                _input.Skip();
            }
            else
            {
                this.recoveryCode = _input.ReadString();
            }
        }

        public override void Write(ProtoOutput _output)
        {
            // Key 1 is written even when the code is empty, unlike the optional strings in the
            // other messages.
            _output.Write(1, this.recoveryCode);
        }
    }
}
