using UnityEngine;

/// <summary>
/// One star of the mission rank: filled or empty, popping when it is filled as the player watches.
/// </summary>
public class MissionStarElement : MonoBehaviour
{
    public GameObject Filled;
    public GameObject Empty;
    public Pop Pop;

    public void Set(bool filled, bool animate = false)
    {
        GameObjectUtils.SetActiveIfExists(Filled, filled);
        GameObjectUtils.SetActiveIfExists(Empty, !filled);
        if (animate && Pop)
        {
            Pop.PopBegin(true);
        }
    }
}
