/*
 * Holds one buff's template and timing; Clone makes a shallow memberwise copy.
 */
using UnityEngine;
using pelvotro.pangolin.config;

public class BuffModel
{
    public BuffTemplate Template;
	public float StartTime;
	public float EndTime;
	public float NextTick;

    public BuffModel Clone()
    {
        return (BuffModel)MemberwiseClone();
    }

}
