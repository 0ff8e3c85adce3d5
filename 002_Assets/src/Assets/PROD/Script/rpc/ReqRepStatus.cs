/*
 * Request outcome codes with sparse explicit values; casting an unlisted integer still gives an
 * unnamed enum value.
 */
namespace pelvotro.rpc.userservice
{

	public enum ReqRepStatus {

		UnknownReqRepStatus = 0,
		OK = 200,
		FORBIDDEN = 403,
		NOT_FOUND = 404,
		TIMEOUT = 405,
		WRONG_LOGIN_VERSION = 406,
		RELOAD = 409,
		ERROR = 500,
		OUT_OF_SYNC = 501,
	}
}
