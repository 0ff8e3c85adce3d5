using UnityEngine;

public class VehicleCollisionEvent : MonoBehaviour {

    [SerializeField]
    public VehicleView ParentVehicle;

	/// If true, this Vehicle will only send a collision event if the incoming collider comes from a VehicleView with Friendly team
	public bool OnlyCollideWithPlayer;

	/// Cosmetic use case, useful for when this Vehicle hits a terrain when dodging and we don't want to kill it.
	public bool OnlySendDodgeEvent;

    protected void OnTriggerEnter2D(Collider2D other) {

		if (other == null || ParentVehicle == null || !ParentVehicle.ModelValid) {
			return;
		}
	 
		VehicleCollisionEvent collisionEvent = other.transform.GetComponent<VehicleCollisionEvent>();
		// A partner flagged OnlySendDodgeEvent never raises an event on this side. Only its own
		// trigger reports the contact.
		if (collisionEvent == null || collisionEvent.ParentVehicle == null || collisionEvent.OnlySendDodgeEvent) {
			return;
		}

		// Both sides must accept the pair. A player-only vehicle rejects any non-friendly partner,
		// even when the partner itself has no restriction.
		var checkA = !CanCollideWith(collisionEvent.ParentVehicle);
		var checkB = !collisionEvent.CanCollideWith(ParentVehicle);

		if (checkA || checkB) {
			return;
		}

		// The contact point is the midpoint between the two transforms, not the collider overlap.
		Vector3 collisionPoint = Vector3.Lerp(other.transform.position, transform.position, 0.5f);
		if (OnlySendDodgeEvent) {
			ParentVehicle.Model.OnDodge(collisionEvent.ParentVehicle.Model, collisionPoint);
		} else {
			ParentVehicle.Model.Controller.CollisionEventFromView(collisionEvent.ParentVehicle.Model, collisionPoint);
		}
    }

	public bool CanCollideWith(VehicleView other) {
		return !OnlyCollideWithPlayer || other.Model.Team == Teams.Friendly;
	}
}
