public static class CoordSystemOffsetHelper
{
	/// <summary>Width of the road area that pickups and the player's input move across, centred on 0.</summary>
	public const int HorizontalCoinAreaPosX = (int)GameConstants.RoadWidth;
}
