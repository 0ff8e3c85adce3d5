/*
 * Watches one player stat and rewards the owner each time that stat rises by a set amount since
 * the last reward. Init reads the threshold for the given level and records the stat's starting
 * value. Each Tick compares the current value against the start plus the threshold, adds the
 * configured buff or pickup, and restarts counting from the current value. A null template or a
 * None stat disables Init and Tick alike.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class ChargeSystem : ITickable
{
    private GameSessionModel GameSession;
    private DroneChargeSystem ChargeTemplate;
    private VehicleModel OwnerModel;
    private PlayerVehicleController OwnerController;

    private long ChargeStart;
    private long ChargeAmount;
    private long CurrentAmount;

    public float Progress
    {
        get
        {
            // Fraction of the way to the next reward. For example, with a start of 100, an amount
            // of 50 and a current value of 125, it returns 0.5.
            return (CurrentAmount - ChargeStart) / (float)ChargeAmount;
        }
    }

    public void PoolReset()
    {
        GameSession = null;
        ChargeTemplate = null;
        OwnerModel = null;
        OwnerController = null;

        ChargeStart = 0;
        ChargeAmount = 0;
        CurrentAmount = 0;
    }

    public void Init(GameSessionModel gameSession, int level, DroneChargeSystem chargeTemplate, VehicleModel ownerModel)
    {
        GameSession = gameSession;
        ChargeTemplate = chargeTemplate;
        OwnerModel = ownerModel;
        if (OwnerModel != null)
            OwnerController = OwnerModel.Controller as PlayerVehicleController;

        if (ChargeTemplate == null || ChargeTemplate.chargeType == StatType.None)
            return;

        // The level is clamped into the table, so an out-of-range level uses the first or last
        // entry.
        ChargeAmount = ChargeTemplate.chargeValues[Mathf.Clamp(level, 0, ChargeTemplate.chargeValues.Length - 1)];
        ChargeStart = GameSession.Player.Stats.Get(ChargeTemplate.chargeType);
    }

    public void Tick(float deltaTime)
    {
        if (ChargeTemplate == null || ChargeTemplate.chargeType == StatType.None)
            return;

        CurrentAmount = GameSession.Player.Stats.Get(ChargeTemplate.chargeType);

        if (CurrentAmount >= ChargeStart + ChargeAmount)
        {
            // Restarts from the current value, so any overshoot is discarded. With a start of 100,
            // an amount of 50 and a current value of 160, the next reward comes at 210.
            ChargeStart = CurrentAmount;
            if (OwnerModel != null)
            {
                if (ChargeTemplate.chargeBuff != null)
                    OwnerModel.Buffs.AddBuff(ChargeTemplate.chargeBuff);

                if (ChargeTemplate.chargePickup != null)
                    OwnerController.CollectPickup(ChargeTemplate.chargePickup);
            }
        }
    }
}
