/*
 * Comparison operators, numbered zero to five in declared order.
 */
namespace pelvotro.pangolin.config
{
	public enum EqualityType
	{
		EqualTo,
		LessThan,
		GreaterThan,
		LessThanOrEqual,
		GreaterThanOrEqual,
		NotEqual,
	}
}
