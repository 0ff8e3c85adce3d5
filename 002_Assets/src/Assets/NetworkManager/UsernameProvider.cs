namespace TorviNex.NetLib.Utils
{
    /// <summary>A username to log in as (a developer's quick login), used only while enabled.</summary>
    public class UsernameProvider : AuthTokenProvider
    {
        public string Username;

        public override void Populate(AllInOneLoginCommand loginCommand)
        {
            if (Enabled && !string.IsNullOrEmpty(Username))
            {
                loginCommand.Username = Username;
            }
        }
    }
}
