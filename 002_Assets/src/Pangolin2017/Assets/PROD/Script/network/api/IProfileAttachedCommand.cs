using pelvotro.pangolin.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.network
{
	/// <summary>
	/// Combines the persisted request, audit and network command roles in one contract.
	/// </summary>
	public interface IProfileAttachedCommand : IPersistedNetworkRequest, IAuditCommand, INetworkCommand
    {
        /// <summary>
        /// Sets the profile. Due to serialization requirements it only accepts transfer objects
        /// </summary>
        void SetProfile(UserProfileTO to);
    }
}
