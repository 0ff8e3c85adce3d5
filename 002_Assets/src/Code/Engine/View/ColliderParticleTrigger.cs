/*
 * Plays the assigned particle system, if not already playing, when a collider with a
 * VehicleCollisionEvent not limited to dodge events enters this trigger.
 */
using UnityEngine;

namespace pelvotro.pangolin.View
{
    public class ColliderParticleTrigger : MonoBehaviour
    {
        [SerializeField]
        ParticleSystem particleSystem;

        void OnTriggerEnter2D(Collider2D other)
        {
            var collisionEvent = other.GetComponent<global::VehicleCollisionEvent>();

            if (collisionEvent && !collisionEvent.OnlySendDodgeEvent)
            {
                if (!particleSystem.isPlaying)
                {
                    particleSystem.Play();
                }
            }
        }
    }
}
