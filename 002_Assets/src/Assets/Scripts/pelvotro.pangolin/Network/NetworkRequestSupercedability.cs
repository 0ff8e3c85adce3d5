/// <summary>
/// How one network request relates to others when superseding; DoesNotSupercede is zero.
/// </summary>
public enum NetworkRequestSupercedability
{
	DoesNotSupercede,
	Supercedes,
	CannotGoFurtherBack,
	NewerShouldBeDiscarded,
}
