/*
 * Payload that carries the completed player mission entry.
 */
using UnityEngine;

namespace pelvotro.pangolin.events
{
	public struct MissionComplete
	{
		public PlayerMissions.MissionEntry mission;
	}

}
