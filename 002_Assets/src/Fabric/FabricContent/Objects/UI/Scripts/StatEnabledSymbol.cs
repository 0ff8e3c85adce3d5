using pelvotro.pangolin.config;
using UnityEngine;

/// <summary>
/// Shows its target only while the player's stats meet its conditions (a league reached, a count passed).
/// </summary>
public class StatEnabledSymbol : MonoBehaviour
{
    public GameObject Target;
    public PlayerStats.TestTypes TestType;
    public StatCondition[] Conditions = new StatCondition[0];

    private void Start()
    {
        CheckTest();
    }

    public void CheckTest()
    {
        GameObjectUtils.SetActiveIfExists(Target, App.Instance.Profile.Stats.CheckConditions(Conditions, TestType));
    }
}
