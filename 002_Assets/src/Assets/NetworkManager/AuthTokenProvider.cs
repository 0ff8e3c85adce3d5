using System.Collections;

namespace TorviNex.NetLib.Utils
{
    /// <summary>
    /// One way the device can prove who it is at login. The Authenticator loads every provider's credentials, then
    /// lets each enabled one put its token on the login command.
    /// </summary>
    public abstract class AuthTokenProvider
    {
        public bool Enabled;

        public bool LoadingCredentials { get; protected set; }

        public virtual IEnumerator LoadCredentials()
        {
            yield break;
        }

        public abstract void Populate(AllInOneLoginCommand loginCommand);
    }
}
