namespace pelvotro.rpc.userservice {
    using valvivex;

    /// <summary>The user service's GetClidesByFacebook request body (BaseReq/BaseResp); the client sets and reads none of its fields.</summary>
    public class ReqGetClidesByFacebook : ProtoItem
    {
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            _input.Skip();
        }

        public override void Write(ProtoOutput _output)
        {
        }
    }
}
