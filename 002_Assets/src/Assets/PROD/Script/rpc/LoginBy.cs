/*
 * Login methods numbered from 1, so the default value 0 matches no named member.
 */
namespace pelvotro.rpc.userservice
{

	public enum LoginBy {

		UNKNOWN = 1,
		CINTA = 2,
		GAME_CENTER = 3,
		GOOGLE_PLAY = 4,
		USERNAME = 5,
		FACEBOOK = 6
	}
}
