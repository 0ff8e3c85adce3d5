/// <summary>Debug display of vehicles; only the name of its modes is used in the game.</summary>
public static class VehicleDebugUI
{
	public enum VehicleModes
	{
	}
}
