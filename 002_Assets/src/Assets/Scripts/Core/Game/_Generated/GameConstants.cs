/// <summary>
/// Fixed layout and pacing values: five 187-unit lanes make the 935-unit road, which is centred on
/// zero, so it starts at -467.5.
/// </summary>
public class GameConstants {

	public const int NumLanes = 5;


	public const int LaneWidth = 187;
	public const float RoadWidth = 935f;
	public const float RoadStart = -RoadWidth / 2;

	public const float VerticalLaneWidth = 160f;
	public const float VerticalLaneStart = 400;
	public const float VerticalLaneWindow = 0.5f;

    public const float VirtualScreenHeight = 1600f;

	public const float SecondsTillNextZone = 150;

	public const float MinMovementPerInch = 400; 
	public const float MaxMovementPerInch = 500; 

	public const int PixelsPerUnit = 100;

}
