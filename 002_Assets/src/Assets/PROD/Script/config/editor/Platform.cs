/*
 * Platform codes with explicit values, so reordering members keeps every number unchanged.
 */
namespace pelvotro.pangolin.model
{
	
	public enum Platform {
		NA = 0,
		IOS = 1,
		ANDROID = 2,
		WEB = 3,
		WINDOWS_PHONE = 4,
		UNUSED5 = 5,
		UNUSED6 = 6,
		UNITY = 7,
	}

}
