/*
 * Announces a completed mission. It listens for MissionComplete on the player's event bus and
 * stores the mission. It then activates the overlay and fills its name and icon from the mission
 * template.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;
using UnityEngine.UI;

public class MissionCompleteOverlay : OverlayWidget
{
    public Image Picture;
    public Text Name;

    public PlayerMissions.MissionEntry Mission { get; private set; }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.Player.EventBus.AddListener<pelvotro.pangolin.events.MissionComplete>(OnMissionComplete);
    }

    private void OnDestroy()
    {
        GameSession.Player.EventBus.RemoveListener<MissionComplete>(OnMissionComplete);
    }

    private void OnMissionComplete(MissionComplete missionComplete)
    {
        // This must be set before ShowOverlay, which reads Mission.Template.
        Mission = missionComplete.mission;
        ShowOverlay();
    }

    public override void ShowOverlay()
    {
        base.ShowOverlay();

        // Name is optional in the prefab and is skipped when unassigned.
        if (Name != null)
        {
            Name.text = Lang.Tran(Mission.Template.Name);
        }

        ResourceCache.LoadSpriteIntoImage(Mission.Template.Icon, Picture);
    }
}
