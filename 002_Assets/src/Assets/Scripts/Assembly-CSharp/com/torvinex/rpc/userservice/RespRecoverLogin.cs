namespace pelvotro.rpc.userservice {
    using valvivex;
    using System.ComponentModel;

    /// <summary>The cinta of the recovered account, which this device logs in with from then on.</summary>
    public class RespRecoverLogin : ProtoItem
    {
        [DefaultValue("")]
        public string cinta = string.Empty;

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_key != 1)
            {
                _input.Skip();
            }
            else
            {
                this.cinta = _input.ReadString();
            }
        }

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(this.cinta))
            {
                _output.Write(1, this.cinta);
            }
        }
    }
}
