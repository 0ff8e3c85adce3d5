using pelvotro.pangolin.config;
using UnityEngine;

public class FeatureFlagControlled : MonoBehaviour {

#if UNITY_EDITOR
    [pelvotro.gameamp.attributes.UnityReference(typeof(GameConfig), typeof(FeatureFlag), null)]
#endif
    [SerializeField] private string FlagID;
    [SerializeField] private bool inverted;

    private void Awake()
    {
        if (!string.IsNullOrEmpty(FlagID))
        {
            bool enabled = CalculateEnabled();
            gameObject.SetActive(enabled);
        }
    }

    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(FlagID))
        {
            bool enabled = CalculateEnabled();
            if (!enabled)
                gameObject.SetActive(false);
        }
    }

    private bool CalculateEnabled()
    {
        return inverted ^ CheckRequirements();
    }

    private bool CheckRequirements()
    {
        bool enabled = FeatureFlags.CheckFlag(FlagID);
        return enabled;
    }
}
