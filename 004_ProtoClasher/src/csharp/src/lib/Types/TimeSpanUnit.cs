/*
 * Lists time span units, with None as the zero default value.
 */
namespace valvivex {
	public enum TimeSpanUnit
	{
		None = 0,
		Millisecond, 
		Second, 
		Minute, 
		Hour, 
		Day
	}

}
