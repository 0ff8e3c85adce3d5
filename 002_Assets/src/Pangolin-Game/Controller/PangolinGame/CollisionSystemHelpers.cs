using pelvotro.pangolin.config;

public static class CollisionSystemHelpers
{
	/// <summary>Which way a pickup's motion runs relative to the road.</summary>
	public static class Direction
	{
		/// <summary>Driving across the road: a pickup's x velocity moves it between lanes, its y velocity along the road.</summary>
		public const HandlingDirection Road = HandlingDirection.Horizontal;
	}
}
