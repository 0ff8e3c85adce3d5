/*
 * Four event states; Inactive comes first, so it is the default value.
 */
namespace pelvotro.pangolin.model
{
	public enum EventStateType
	{
		Inactive,
		Starting,
		Active,
		Finished
}
}
