/*
 * Activates the objects of every group whose name equals groupName and deactivates all other
 * groups; null groups does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class NamedEnableGroup
{
    public string Name;
    public GameObject[] GameObjects;

    public static void Setup(NamedEnableGroup[] groups, string groupName)
    {
        if (groups == null) return;

        foreach (var group in groups)
        {
            GameObjectUtils.SetAllActive(group.Name == groupName, group.GameObjects);
        }
    }
}
