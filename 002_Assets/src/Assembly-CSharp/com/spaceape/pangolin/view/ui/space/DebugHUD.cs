/*
 * Shown only while Playing, this panel writes each frame the elapsed race time, the active
 * vehicle's DPS, and an estimate it is compared against with "<" or ">".
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class DebugHUD : BaseHUD
{
    public Text DebugHpDpsText;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Playing;
    }

    public override void OnActivated()
    {
    }

    protected override void Update()
    {
        base.Update();

        float playerDps = GameSession.ActiveVehicle.DPS;
        float enemyHp = GameConfigHandler.Instance.Data.NpcVehicleDatabase[0].health * GameSession.ActiveVehicle.Power * GameSession.EnemyPowerMultiplier;
        // The estimate is the midpoint of the min and max spawn intervals, divided by move speed,
        // times enemy HP. Enemy HP is the first NPC entry's health scaled by vehicle power and the
        // session's enemy multiplier.
        float myDps = Mathf.Lerp(GameSession.ActiveZoneFauna.MinVehicleSpawnInterval, GameSession.ActiveZoneFauna.MaxVehicleSpawnInterval, 0.5f) / GameSession.ActiveVehicle.FinalMoveSpeed * enemyHp;

        DebugHpDpsText.text = string.Format("{0:0.0}secs\n{1:0.0}dp/s {2} {3:0.0}hp/s", Time.time - GameSession.StartTime, playerDps, playerDps < myDps ? "<" : ">", myDps);
    }
}
