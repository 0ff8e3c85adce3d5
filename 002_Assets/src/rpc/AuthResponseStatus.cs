/*
 * Two auth outcomes; OK is zero, so the default value means OK.
 */
namespace pelvotro.rpc
{
    public enum AuthResponseStatus {

        OK = 0,
        NOT_AUTHORISED = 1

    }
}
