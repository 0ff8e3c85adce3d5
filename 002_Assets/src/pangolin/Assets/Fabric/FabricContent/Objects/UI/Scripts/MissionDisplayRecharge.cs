using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An empty mission slot: how long until a new mission fills it. A slot behind others (offset n) waits for
/// n more full recharges after the one under way, whose progress the filler shows.
/// </summary>
public class MissionDisplayRecharge : MonoBehaviour
{
    public Text Timer;
    public Image Filler;

    private int offset;

    public void Setup(int rechargeOffset)
    {
        offset = rechargeOffset;
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        var missions = App.Instance.Profile.Missions;
        if (Timer)
        {
            var wait = missions.GetTimeUntilNextJob() + TimeSpan.FromSeconds(offset * GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds);
            Timer.text = DateUtils.CreateFriendlyTimeSpanString(wait, string.Empty, false);
        }
        if (Filler)
        {
            Filler.fillAmount = offset == 0 ? Mathf.Clamp01(missions.GetCurrentJobChargeProgress()) : 0f;
        }
    }
}
