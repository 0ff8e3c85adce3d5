/*
 * Drives one drone that follows its owner along the road, either in side-by-side slots or in a
 * circling orbit. Init applies the drone's level-dependent buff to the owner once. Tick smooths
 * the drone toward its target offset and updates its lifetime counter. TryDestroy removes the
 * drone from the session once a timed, non-permanent drone has run out.
 */
using UnityEngine;
using pelvotro.pangolin.config;

public class DroneController : IController, IPoolableModel, ITickableDestroyable, ITickable, IIdentifiable
{
    protected GameSessionModel GameSession;
    protected DroneModel Model;

    public uint InstanceId { get; set; }

    /// <summary>
    /// Velocity state carried between SmoothDamp calls; PoolReset sets it back to zero.
    /// </summary>
    private float currentDistanceVelocity;
    private float currentPositionVelocity;

    public void PoolReset()
    {
        GameSession = null;
        Model = null;

        currentDistanceVelocity = 0;
        currentPositionVelocity = 0;
    }

    public virtual void Init(GameSessionModel gameSession, DroneModel model)
    {
        GameSession = gameSession;
        Model = model;

        InitLevelBuffSystem();
    }

    private void InitLevelBuffSystem()
    {
        if (Model.Template.droneBuffSystem != null && Model.Template.droneBuffSystem.upgradeType != UpgradeType.None)
        {
            // The upgrade level selects the buff, and the level is clamped into the chargeBuff
            // array.
            int level = Model.GetUpgradeLevel(Model.Template.droneBuffSystem.upgradeType);
            if (Model.Owner != null)
            {
                BuffTemplate buff = Model.Template.droneBuffSystem.chargeBuff[Mathf.Clamp(level, 0, Model.Template.droneBuffSystem.chargeBuff.Length - 1)];
                if (buff != null)
                {
                    Model.Owner.Buffs.AddBuff(buff);
                }
            }
        }
    }

    public virtual void CleanUp()
    {
    }

    public virtual void Tick(float deltaTime)
    {
        Model.TickComponents(deltaTime);

        switch (Model.Template.placementType)
        {
            case DronePlacementType.Linear:
                // Slots alternate sides and move further out in pairs: slot 0 is at -1, slot 1 at
                // +1, slot 2 at -2 and slot 3 at +2, each multiplied by horizontalOffset.
                int offsetSign = Model.DroneSlot % 2 == 0 ? -1 : 1;
                int offsetMagnitude = (Model.DroneSlot / 2) + 1;

                Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.OwnerRunner.Distance + Model.Template.verticalOffset, ref currentDistanceVelocity, 0.1f);
                Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.OwnerRunner.Position + offsetSign * offsetMagnitude * Model.Template.horizontalOffset, ref currentPositionVelocity, 0.01f);
                break;
            case DronePlacementType.Orbit:
                // Spreads drones evenly around the circle by slot. For example, slot 1 of 4 drones
                // starts a quarter turn (π/2) ahead, and Time.time turns them all together.
                float angle = (float)Model.DroneSlot / Model.Owner.Drones.Length * Mathf.PI * 2;
                Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.OwnerRunner.Distance + Model.Template.verticalOffset + Mathf.Cos(Time.time + angle) * Model.Template.horizontalOffset, ref currentDistanceVelocity, 0.01f);
                Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.OwnerRunner.Position + Mathf.Sin(Time.time + angle) * Model.Template.horizontalOffset, ref currentPositionVelocity, 0.01f);
                break;
        }

        // A timed, non-permanent drone counts down while it has time left; in every other case
        // Duration counts up as elapsed time.
        if (!Model.Template.permanent && Model.Template.duration > 0 && Model.Duration > 0)
            Model.Duration -= deltaTime;
        else
            Model.Duration += deltaTime;
    }

    bool ITickableDestroyable.TryDestroy(float deltaTime)
    {
        // Destroys the drone only when it is timed and not permanent; such drones are removed once
        // their countdown reaches zero.
        if (!Model.Template.permanent && Model.Template.duration > 0 && Model.Duration <= 0)
        {
            GameSession.DestroyDroneModel(Model);
            return true;
        }

        return false;
    }
}
