using UnityEngine;

/// <summary>Destroys its object once none of the particle systems in it is alive any more.</summary>
public class AutoKillParticles : MonoBehaviour
{
    private ParticleSystem[] systems;

    protected void Start()
    {
        systems = GetComponentsInChildren<ParticleSystem>(true);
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
