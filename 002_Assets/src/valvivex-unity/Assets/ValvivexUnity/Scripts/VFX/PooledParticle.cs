/*
 * Releases a particle effect to its pool, or destroys it, once every ParticleSystem under it has
 * finished.
 */
using UnityEngine;

namespace pelvotro.utils
{
	public class PooledParticle : MonoBehaviour
	{
		public PooledParticle()
			: base()
		{
		}

		protected void Start()
		{
			particles = GetComponentsInChildren<ParticleSystem>();
		}

		protected void LateUpdate()
		{
			// Despite its name, alive stays true only when no system is alive, so an object with
			// no particle systems is released on its first LateUpdate.
			bool alive = true;
			for (int i = (particles != null ? particles.Length : 0) - 1; i >= 0; i--)
			{
				ParticleSystem p = particles[i];
				// IsAlive(false) checks only this system and not its children, because the
				// children are already in the array.
				if (p.IsAlive(false))
				{
					alive = false;
					break;
				}
			}
			if (alive)
			{
				Destroy();
			}
		}

		public void Destroy()
		{
			PooledGameObject pgo = GetComponent<PooledGameObject>();
			if( pgo ) {
				pgo.Release();
			} else {
				Destroy( gameObject );
			}
		}

		private ParticleSystem[] particles;
		public static bool StopAllForDebug = false ;
	}
}
