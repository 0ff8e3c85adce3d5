using System.Collections;
using UnityEngine;

/// <summary>The end-of-race panel of a live event: the event's active mission as the race left it.</summary>
public class EventResults : BaseResults
{
    public MissionDisplayElement MissionDisplay;
    public float ShowDuration = 0.85f;

    public override void Activate(bool playOutro = true)
    {
        base.Activate(playOutro);

        PlayerMissions.MissionEntry mission = GameSession.Player.Events.ActiveMission;
        if (MissionDisplay != null && mission != null)
        {
            MissionDisplay.Init(GameSession.Player, null, mission, ShowDuration, 0f);
        }

        this.StartProfiledCoroutine("EventResults", ShowTask());
    }

    private IEnumerator ShowTask()
    {
        yield return new WaitForSeconds(ShowDuration);
        Complete();
    }
}
