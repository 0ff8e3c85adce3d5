/*
 * Holds a racer's lateral position and distance, with a derived lane and a 0..1 normalised
 * location.
 */
using UnityEngine;
using pelvotro.pangolin;

public class RoadRunner {
    public float Position;
    public float Distance;
    public float LateralSpeed;

    /// <summary>
    /// Example: Position 374 divided by 187 rounds to lane 2; 0 gives lane 0, and negative
    /// positions give negative lanes.
    /// </summary>
    public int Lane {
        get{return Mathf.RoundToInt(Position / 187f);}
    }
    public Vector2 Location {
        get {
            return new Vector2(Position, Distance);
        }
    }
    public Vector2 Normalised {
        get {
            // Position -467.5 maps to 0 and 467.5 to 1, and distance maps over 0..1600, both
            // clamped.
            return new Vector2(Mathf.Clamp01((Position-(-935/2f)) / 935f), Mathf.Clamp01(Distance / 1600f));
        }
    }

	public void PoolReset()
	{
        Position = 0;
        Distance = 0;
        LateralSpeed = 0;
	}
}
