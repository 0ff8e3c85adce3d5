/*
 * Renders one garage vehicle in UI form: its body display, armor overlay sprites, weapon images
 * and mount and hardpoint markers, all read from the vehicle's profile and its template's weapon
 * and level systems. One of the two Init overloads must run first. It sets the template (given
 * directly, or looked up from the profile's template id), caches the player profile, subscribes to
 * that profile's unlock and upgrade events and draws once through Refresh. Each matching event
 * redraws everything and then plays the animation tied to the upgrade type. HideCar and ShowCar
 * toggle the body and lights while a container plays transitions.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.Util;
using UnityEngine;
using UnityEngine.UI;

public class VehicleItem : MonoBehaviour {
    public VehicleTemplate Template { get; private set; }

    public Material VehicleMaterial;

    [SerializeField] private VehicleDisplayUI vehicleDisplay;
    public VehicleDisplayUI VehicleDisplay {
        get { return vehicleDisplay; }
    }

    public Image VehicleGunImage;
    public Image VehicleSideGun1Image;
    public Image VehicleSideGun2Image;

    public UIAnimSequence UnderBodyReplacedAnim;
    public UIAnimSequence UnderBodyRevealedAnim;
    public UIAnimSequence BodyChangeAnim;
    public UIAnimSequence BodyRemoveAnim;
    public UIAnimSequence PaintChangeAnim;
    public UIAnimSequence WeaponUpgradedAnim;
    public UIAnimSequence SideWeaponUpgradedAnim;
    public UIAnimSequence ArmorUpgradeAnim;

    public Image MountImage;
    public Image[] HardpointImages;
    public ArmorSection[] ArmorSections;

    private VehicleProfileTO vehicleProfile;
    private PlayerProfile profile;
    private IVehicleProfileProvider vehicleProvider;
    /// <summary>
    /// Used when only the template is known; the vehicle's profile is fetched later by
    /// GetVehicleTO, from the provider or from the garage.
    /// </summary>
    internal void Init(VehicleTemplate template, IVehicleProfileProvider vehicleProvider = null) {
        this.Template = template;
        this.vehicleProvider = vehicleProvider;

        this.profile = App.Instance.Profile;

        this.profile.EventBus.AddListener<VehicleUpgradeUnlocked>(this.VehicleUpgradeUnlocked);
        this.profile.EventBus.AddListener<VehicleUpgraded>(this.VehicleUpgraded);

        this.Refresh();
    }

    /// <summary>
    /// Resolves the template from the profile's template id through the game config, so later
    /// profile lookups in GetVehicleTO go by that template.
    /// </summary>
    internal void Init(VehicleProfileTO vehicleProfile, IVehicleProfileProvider vehicleProvider = null) {
        this.vehicleProfile = vehicleProfile;
        this.vehicleProvider = vehicleProvider;
        this.Template = GameConfigHandler.Instance.GetVehicleById(vehicleProfile.Template);

        this.profile = App.Instance.Profile;

        this.profile.EventBus.AddListener<VehicleUpgradeUnlocked>(this.VehicleUpgradeUnlocked);
        this.profile.EventBus.AddListener<VehicleUpgraded>(this.VehicleUpgraded);

        this.Refresh();
    }

    // The vehicle's profile: the provider's when one was given (the holiday's vehicle is not in the garage).
    private VehicleProfileTO GetVehicleTO() {
        return this.vehicleProvider != null ? this.vehicleProvider.GetVehicleTo(this.Template) : this.profile.Garage.GetVehicleTO(this.Template);
    }

    /// <summary>
    /// Removes the two handlers that Init added, so a destroyed item no longer reacts to profile
    /// events.
    /// </summary>
    private void OnDestroy() {
        this.profile.EventBus.RemoveListener<VehicleUpgradeUnlocked>(this.VehicleUpgradeUnlocked);
        this.profile.EventBus.RemoveListener<VehicleUpgraded>(this.VehicleUpgraded);
    }

    private void VehicleUpgradeUnlocked(VehicleUpgradeUnlocked unlock) {
        HandleUpgradeUnlock(unlock.template, unlock.type);
    }

    private void VehicleUpgraded(VehicleUpgraded upgrade) {
        HandleUpgradeUnlock(upgrade.template, upgrade.type);
    }

    /// <summary>
    /// Events for every vehicle arrive on the shared profile bus, so any event for another
    /// template, compared by reference, is ignored. The redraw runs before the animation, so the
    /// animation plays over the updated images. Upgrade types other than MainWeapon1, SideWeapon1
    /// and Armor only redraw.
    /// </summary>
    private void HandleUpgradeUnlock(VehicleTemplate template, UpgradeType upgradeType) {
        if (this.Template != template) {
            return;
        }

        this.Refresh();

        switch (upgradeType) {
            case UpgradeType.MainWeapon1:
                if (this.WeaponUpgradedAnim != null) {
                    this.WeaponUpgradedAnim.OnTriggerSequence();
                }

                break;
            case UpgradeType.SideWeapon1:
                if (this.SideWeaponUpgradedAnim != null) {
                    this.SideWeaponUpgradedAnim.OnTriggerSequence();
                }

                break;
            case UpgradeType.Armor:
                if (this.ArmorUpgradeAnim != null) {
                    this.ArmorUpgradeAnim.OnTriggerSequence();
                }
                break;
        }
    }

    /// <summary>
    /// Draws the display and armor first, then the three weapon images. Both side gun images use
    /// SideWeapon1, so they show the same weapon level. Mount and hardpoint placement only happen
    /// when the template has a weapon system.
    /// </summary>
    private void Refresh() {
        SetVehicleDisplay();
        SetupArmorImage();

        SetupWeaponImage(VehicleGunImage, UpgradeType.MainWeapon1);
        SetupWeaponImage(VehicleSideGun1Image, UpgradeType.SideWeapon1);
        SetupWeaponImage(VehicleSideGun2Image, UpgradeType.SideWeapon1);

        if (Template.weaponSystem != null) {
            var profile = GetVehicleTO();
            var bodyConfig = VehicleUtil.GetVehicleBodyConfig(profile);

            var gunUnlocked = App.Instance.Profile.Garage.IsUpgradeUnlocked(profile, UpgradeType.MainWeapon1);

            // The mount's x comes from MountPosition and its y from MountDistance. It shows only
            // when the main gun is unlocked and no body config is fitted.
            MountImage.transform.localPosition = new Vector3(Template.weaponSystem.MountPosition, Template.weaponSystem.MountDistance);
            MountImage.enabled = gunUnlocked && bodyConfig == null;

            // Stops at whichever is shorter, the template's hardpoints or HardpointImages, and
            // null image slots are skipped. A body config's override for index i, when one exists,
            // adjusts that hardpoint's offset.
            for (int i = 0; i < Template.weaponSystem.weaponHardpoints.Length; i++) {
                if (i >= this.HardpointImages.Length) {
                    break;
                }

                var img = this.HardpointImages[i];

                if (img != null) {
                    WeaponSystemHardpointOverride hardpointOverride = null;
                    if (bodyConfig != null && i < bodyConfig.hardpointOverrides.Length) {
                        hardpointOverride = bodyConfig.hardpointOverrides[i];
                    }

                    var hardpointItem = Template.weaponSystem.weaponHardpoints[i];
                    var pos = VehicleUtil.GetHardpointOffset(hardpointItem, hardpointOverride);
                    img.transform.localPosition = pos;

                    // Only the first hardpoint turns to its aim angle, negated for the Z rotation;
                    // the rest stay unrotated.
                    if (i == 0) {
                        img.transform.localRotation = Quaternion.Euler(0, 0, -hardpointItem.aimAngle);
                    } else {
                        img.transform.localRotation = Quaternion.identity;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Falls back to the bare template when GetVehicleTO returns null; without a display reference
    /// nothing is set.
    /// </summary>
    private void SetVehicleDisplay() {
        if (this.vehicleDisplay) {
            var profileTO = GetVehicleTO();
            if (profileTO != null) {
                this.vehicleDisplay.Set(profileTO);
            } else {
                this.vehicleDisplay.Set(this.Template);
            }
        }
    }

    /// <summary>
    /// Every section image starts hidden, so sections beyond the armor level stay off after the
    /// loops below.
    /// </summary>
    private void SetupArmorImage() {
        for (int i = 0; i < ArmorSections.Length; i++) {
            ArmorSections[i].SpriteUI.enabled = false;
        }

        var profile = GetVehicleTO();

        // The armor prefab path depends on the template and the current body config. If nothing
        // loads at that path, the section objects are switched off and the method ends.
        var armorPath = VehicleUtil.GetCurrentArmorPrefabPath(Template, VehicleUtil.GetVehicleBodyConfig(profile));
        var armorView = ResourceCache.Load<ArmorView>(armorPath);

        if (armorView == null) {
            for (int i = 0; i < ArmorSections.Length; i++) {
                GameObjectUtils.SetActiveIfExists(this.ArmorSections[i].SpriteUI, false);
            }

            return;
        }

        // Copies each prefab section's local position, scaled by 100, and its scale onto the
        // matching UI image; the prefab needs at least as many sections as ArmorSections.
        for (int i = 0; i < ArmorSections.Length; i++) {
            var sprite = armorView.ArmorSections[i].SpriteRenderer;
            Vector3 pos = sprite.transform.localPosition;
            Image armorSpriteUI = ArmorSections[i].SpriteUI;
            armorSpriteUI.transform.localPosition = pos * 100;
            armorSpriteUI.transform.localScale = sprite.transform.localScale;
        }

        var upgradeType = Template.levelSystem.armorUpgrade;
        var armorUnlocked = this.profile.Garage.IsUpgradeUnlocked(profile, upgradeType);
        if (armorUnlocked) {
            // The number of sections to show is the upgrade level plus two; for example, level 2
            // gives four.
            var armorWaveCount = this.profile.Garage.GetUpgradeLevel(profile, upgradeType) + 2;

            // Fills sections in passes of up to four levels, counting each section shown. A sprite
            // is only assigned once the remaining count fits within one pass, so each section ends
            // on the highest level index it reached. With three sections and a count of four, pass
            // 0 enables all three and gives sections 1 and 2 Levels[0], then pass 1 gives section
            // 0 Levels[1] and stops. A count of two enables only sections 0 and 1, with Levels[0].
            for (int i = 0, renderCount = 0; i < 4 && renderCount < armorWaveCount; i++) {
                for (int j = 0; j < ArmorSections.Length && renderCount < armorWaveCount; renderCount++, j++) {
                    ArmorSections[j].SpriteUI.enabled = true;
                    if (renderCount + ArmorSections.Length >= armorWaveCount) {
                        ArmorSections[j].SpriteUI.sprite = ArmorSections[j].Levels[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks the hardpoint whose upgradeRef matches the type and uses its weapon progression at the
    /// current upgrade level to choose the sprite. The image stays disabled while the upgrade is
    /// locked.
    /// </summary>
    private void SetupWeaponImage(Image image, UpgradeType upgradeType) {
        if (this.Template.weaponSystem == null) {
            return;
        }

        var weaponProgressions =
            ArrayUtils.Find(this.Template.weaponSystem.weaponHardpoints, s => s.upgradeRef == upgradeType).weaponProgression;

        var profile = GetVehicleTO();
        bool upgradeUnlocked = this.profile.Garage.IsUpgradeUnlocked(profile, upgradeType);
        image.enabled = upgradeUnlocked;

        if (upgradeUnlocked) {
            int upgradeLevel = this.profile.Garage.GetUpgradeLevel(profile, upgradeType);
            var weaponPrefab = weaponProgressions.weaponLevels[upgradeLevel].weapon.prefab;
            // The prefab is loaded as a SpriteRenderer and its sprite is reused; a failed load
            // leaves the image with a null sprite.
            var sprite = ResourceCache.Load<SpriteRenderer>(weaponPrefab);

            Sprite reducedSprite = sprite != null ? sprite.GetComponent<SpriteRenderer>().sprite : null;

            // Weapons with a colour set get a fresh copy of VehicleMaterial, so recolouring one
            // image leaves the shared material unchanged.
            if (weaponProgressions.weaponLevels[upgradeLevel].weapon.Colors != null) {
                image.material = new Material(VehicleMaterial);
                image.sprite = reducedSprite;
                VehicleSpriteUtil.SetupColours(image, weaponProgressions.weaponLevels[upgradeLevel].weapon.Colors);
            } else {
                image.sprite = reducedSprite;
            }
        }
    }

    /// <summary>
    /// Hides the body and shadow images when they are assigned and turns the display lights off;
    /// ShowCar does the reverse.
    /// </summary>
    public void HideCar() {
        if (this.vehicleDisplay.VehicleImage) {
            this.vehicleDisplay.VehicleImage.enabled = false;
        }

        if (this.vehicleDisplay.VehicleShadowImage) {
            this.vehicleDisplay.VehicleShadowImage.enabled = false;
        }

        this.vehicleDisplay.LightsOff();
    }

    public void ShowCar() {
        if (this.vehicleDisplay.VehicleImage) {
            this.vehicleDisplay.VehicleImage.enabled = true;
        }

        if (this.vehicleDisplay.VehicleShadowImage) {
            this.vehicleDisplay.VehicleShadowImage.enabled = true;
        }

        this.vehicleDisplay.LightsOn();
    }
}
