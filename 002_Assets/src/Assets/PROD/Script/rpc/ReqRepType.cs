/*
 * Request kinds with explicit, widely spaced values, so reordering members never changes their
 * numbers; UnknownReqRepType is 0, the default value.
 */
namespace pelvotro.rpc.userservice
{

	public enum ReqRepType {

		UnknownReqRepType = 0,
		Login = 2,
		AllInOneLogin = 7,
		GetClidesByFacebook = 36,
		AttachFacebook = 200,
		AttachGameCenter = 201,
		AttachDeviceCintaToken = 204,
		AttachGooglePlay = 205,
		GetIdentity = 210,
		AddTempLoginCode = 211,
		RecoverLogin = 212,
		ValidateAuthToken = 213,

	}
}
