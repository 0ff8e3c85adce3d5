/*
 * Fills the drone unlock or rank-up dialog from a drone template. The title is the translated
 * name, and the sprite comes from the SpriteRenderer on the template's prefab, coloured by the
 * first entry of its colour list. It also shows the star count and a banner text chosen by unlock
 * type. A null template leaves every field unchanged.
 */
using pelvotro.pangolin.config;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DroneUnlockedDialog : BaseDialog
{
    public enum UnlockTypes
    {
        Unlocked,
        RankedUp
    }

    public Text DroneTitle;
    public Image DroneSprite;
    public Text UnlockedText;
    
    [SerializeField]
    private UnlockedStarSprite unlockedStar;

    public void Set (DroneTemplate droneTemplate, UnlockTypes unlockType, int stars) {
        if (droneTemplate != null) {
            DroneTitle.text = Lang.Tran(droneTemplate.name);
            // The sprite is read from the loaded prefab asset without instantiating it.
            GameObject prefab = ResourceCache.Load<GameObject>(droneTemplate.prefab);
            SpriteRenderer renderer = prefab.GetComponent<SpriteRenderer>();
            DroneSprite.sprite = renderer.sprite;
            VehicleSpriteUtil.SetupColours(DroneSprite, droneTemplate.colors[0]);
            if (unlockedStar) {
	            unlockedStar.Setup(stars);
            }
			
            if (UnlockedText != null) {
                switch (unlockType) {
                    case UnlockTypes.Unlocked:
                        UnlockedText.text = Lang.Tran("drone-unlocked", "UNLOCKED!");
                        break;
                    case UnlockTypes.RankedUp:
                        UnlockedText.text = Lang.Tran("drone-rankedup", "RANKED UP!");
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
