namespace pelvotro.pangolin.model
{
	/// <summary>
	/// The value of PlayerGarage.UnlockVehicleResult.Success (0): the unlock can be done.
	/// </summary>
	public static class VehicleUnlockings
	{
		public const int Complete = 0;
	}
}
