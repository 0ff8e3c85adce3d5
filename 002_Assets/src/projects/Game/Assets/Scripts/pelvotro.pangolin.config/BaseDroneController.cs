/*
 * Drives a drone each frame. On init it may give its owner a buff chosen by upgrade level. Each
 * tick eases the drone's runner toward an offset from the owner's runner, set by its slot, either
 * in a side-by-side line or circling the owner. It then counts down a limited lifetime. Init must
 * run before Tick, since Tick reads the session and model stored there.
 */
using UnityEngine;

public class BaseDroneController : IController, ITickable {
	protected GameSessionModel GameSession;
	protected DroneModel Model;

	private float currentDistanceVelocity;
	private float currentPositionVelocity;

	public virtual void Init(GameSessionModel gameSession, DroneModel model) {
		GameSession = gameSession;
		Model = model;

		InitLevelBuffSystem();
	}

	private void InitLevelBuffSystem() {
		if (Model.Template.droneBuffSystem != null && Model.Template.droneBuffSystem.upgradeType != pelvotro.pangolin.config.UpgradeType.None) {
			var level = Model.GetUpgradeLevel(Model.Template.droneBuffSystem.upgradeType);
			if (Model.Owner != null) {
				// The level is clamped into the chargeBuff array, so level 5 with three entries
				// picks index 2 and a negative level picks index 0.
				var buff = Model.Template.droneBuffSystem.chargeBuff[Mathf.Clamp(level, 0, Model.Template.droneBuffSystem.chargeBuff.Length - 1)];
				if (buff != null) {
					Model.Owner.Buffs.AddBuff(buff);
				}
			}
		}
	}

	public virtual void CleanUp() {
	}

	public virtual void Tick(float deltaTime)
	{
		Model.TickComponents(deltaTime);

		switch (Model.Template.placementType) {
			case pelvotro.pangolin.config.DronePlacementType.Linear: {

				// Slots alternate sides and spread outward: slot 0 gives side -1 and multiplier 1,
				// slot 1 gives +1 and 1, slot 2 gives -1 and 2, and slot 3 gives +1 and 2.
				int side = (Model.DroneSlot % 2 == 0) ? -1 : 1;
				int multiplier = Model.DroneSlot / 2 + 1;

				// SmoothDamp keeps its running speed in the ref field, so each axis needs its own
				// velocity field kept between ticks.
				Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.OwnerRunner.Distance + Model.Template.verticalOffset, ref currentDistanceVelocity, 0.1f);
				Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.OwnerRunner.Position + side * multiplier * Model.Template.horizontalOffset, ref currentPositionVelocity, 0.01f);
				break;
			}

			case pelvotro.pangolin.config.DronePlacementType.Orbit: {

				// Spaces the drones evenly around the circle: with four drones, slot 1 starts a
				// quarter turn (PI/2) ahead. Time.time then turns them all together, with cos
				// driving distance and sin driving position.
				float offsetAngle = (float) Model.DroneSlot / (float) Model.Owner.Drones.Length * Mathf.PI * 2;

				Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, Model.OwnerRunner.Distance + Model.Template.verticalOffset + Mathf.Cos(Time.time + offsetAngle) * Model.Template.horizontalOffset, ref currentDistanceVelocity, 0.01f);
				Model.Runner.Position = Mathf.SmoothDamp(Model.Runner.Position, Model.OwnerRunner.Position + Mathf.Sin(Time.time + offsetAngle) * Model.Template.horizontalOffset, ref currentPositionVelocity, 0.01f);
				break;
			}
		}

		// Only timed, non-permanent drones with time left count down, and reaching zero hands the
		// drone to the session for destruction. Otherwise Duration climbs as an elapsed-time
		// counter.
		if (!Model.Template.permanent && Model.Template.duration > 0 && Model.Duration > 0) {
			Model.Duration -= deltaTime;

			if (Model.Duration <= 0) {
				GameSession.DestroyDroneModel(Model);
			}
		} else {
			Model.Duration += deltaTime;
		}
	}
}
