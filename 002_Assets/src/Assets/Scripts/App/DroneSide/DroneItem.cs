using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A drone's card: its picture, name, stars and level, and whether it is still locked. A card given no
/// drone shows an empty slot.
/// </summary>
public class DroneItem : MonoBehaviour
{
    public Image Icon;
    public Text Name;
    public Text Stars;
    public Text Level;
    public GameObject LockedRoot;

    // The owned drone shown, or null for a drone not owned or an empty slot.
    public DroneProfileTO DroneProfileState { get; private set; }

    public void Init(DroneTemplate template)
    {
        DroneProfileState = null;
        Setup(template, 0, 0, true);
    }

    public void Init(DroneProfileTO drone)
    {
        DroneProfileState = drone;
        if (drone == null)
        {
            Setup(null, 0, 0, false);
            return;
        }

        DroneTemplate template = GameConfigHandler.Instance.GetDroneById(drone.Template);
        IPlayerGarage garage = App.Instance.Profile.Garage;
        int level = template != null && template.upgradeOptions.Length > 0 ? garage.GetUpgradeLevel(drone, template.upgradeOptions[0].upgradeType) : 0;
        Setup(template, template != null ? garage.GetStarLevel(template) : 0, level, false);
    }

    public void Setup(DroneTemplate template, int stars, int level, bool locked)
    {
        if (Icon)
        {
            SpriteRenderer view = template != null ? ResourceCache.Load<SpriteRenderer>(template.prefab) : null;
            Icon.sprite = view != null ? view.sprite : null;
            Icon.enabled = Icon.sprite != null;
        }

        if (Name)
        {
            Name.text = template != null ? Lang.Tran(template.name) : string.Empty;
        }

        if (Stars)
        {
            Stars.text = template != null ? stars.ToString() : string.Empty;
        }

        if (Level)
        {
            Level.text = template != null ? Lang.Tran("level-number", "Level", (level + 1).ToString()) : string.Empty;
        }

        GameObjectUtils.SetActiveIfExists(LockedRoot, locked);
    }
}
