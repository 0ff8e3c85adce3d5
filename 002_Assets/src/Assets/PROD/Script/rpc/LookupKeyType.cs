/*
 * Lookup key kinds with explicit values; UnknownLookupKey is 0, the default.
 */
namespace pelvotro.rpc.userservice
{
	
	public enum LookupKeyType {

		UnknownLookupKey = 0,
		Facebook = 1,
		GameCenter = 2,
		Username = 3,
		DeviceToken = 4,
		DeviceCintaToken = 5,
		GooglePlay = 6

	}
}
