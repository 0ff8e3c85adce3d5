using UnityEngine;

/// <summary>
/// Destroys its object once none of the particle systems in it is alive any more. Stop ends their emission (a trail
/// that loops until it arrives), so that they die out and the object goes with them.
/// </summary>
public class AutoKillParticles : MonoBehaviour
{
    private ParticleSystem[] systems;

    protected void Start()
    {
        systems = GetComponentsInChildren<ParticleSystem>(true);
    }

    public void Stop()
    {
        if (systems == null)
            systems = GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i] != null)
                systems[i].Stop(true);
        }
    }

    protected void Update()
    {
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i] != null && systems[i].IsAlive(true))
                return;
        }

        Destroy(gameObject);
    }
}
