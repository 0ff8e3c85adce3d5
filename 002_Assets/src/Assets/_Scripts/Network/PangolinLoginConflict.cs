using pelvotro.pangolin.commands;
using pelvotro.rpc.userservice;

namespace pelvotro.pangolin.network
{
    /// <summary>One of the accounts a login could continue with, by how it was found, filled in with its summary once fetched.</summary>
    public class PangolinLoginConflict
    {
        public string clide;
        public LoginBy loginBy;
        public BasicPlayerInfo playerBasicInfo;
    }
}
