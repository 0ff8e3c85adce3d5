/*
 * Fills one event panel from config data. Set(EventTemplate) writes the event's translated texts
 * and sprites, and picks how the vehicle is shown. Set(MissionEntryTO, MissionTemplate) fills the
 * mission part: progress text, fill bar, reward icons, chest icon and external link. It also
 * applies per-mission image overrides, which replace the event images only when it runs after
 * Set(EventTemplate). SetTime updates the countdown on its own schedule. Scene references are
 * mostly optional: the helpers skip unassigned Text and Image fields, and image setters skip empty
 * sprite names so the previous sprite stays.
 */
using pangolin.Utility;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EventStateElement : MonoBehaviour 
{
    /// <summary>
    /// Translation key and fallback for the countdown format string; SetTime puts the friendly time
    /// span into its {0}.
    /// </summary>
    [SerializeField] private string RemainingTimeLang         = string.Empty;
    [SerializeField] private string RemainingTimeLangFallback = string.Empty;

    [SerializeField] private Text  Title;
    [SerializeField] private Text  Desc;
    [SerializeField] private Text  JobTitle;
    [SerializeField] private Text  JobDesc;
    [SerializeField] private Text  JobProgress;
    [SerializeField] private Image JobFiller;
    /// <summary>
    /// Colour of the "done" part of JobProgress, turned into a hex rich-text color tag.
    /// </summary>
    [SerializeField] private Color TrackerColor = Color.green;
    [SerializeField] private Text  TimeRemaining;
    [SerializeField] private Image EventImage;
    [SerializeField] private Image CharacterImage;
    [SerializeField] private Image CharacterBgImage;
    [SerializeField] private Image VehicleImage;
    [SerializeField] private Image VehicleCustomImage;
    [SerializeField] private SpriteRenderer Vehicle;
    [SerializeField] private SpriteRenderer VehicleShadow;
    [SerializeField] private SpriteRenderer VehicleDecal;
    [SerializeField] private Image EventStampImage;

    [SerializeField] private GameObject MissionActiveRoot;
    [SerializeField] private GameObject MissionInactiveRoot;
    [SerializeField] private Text AllMissionsComplete;
    [SerializeField] private Text EventCompleted;

    [SerializeField] private Image ClaimButtonImage;

    [SerializeField] private ResourceSymbol[] ResourceRewards;
    [SerializeField] private Button           ExternalUrlButton;
    [SerializeField] private pelvotro.pangolin.ui.ChestAmountIcon rewardChestAmountIcon;

    /// <summary>
    /// Link for the current mission's override. Set(mission) clears it first, and
    /// OnExternalUrlButtonClick opens it.
    /// </summary>
    private string externalUrl;

    /// <summary>
    /// A null template changes nothing, so the panel keeps whatever it showed before.
    /// </summary>
    public void Set(EventTemplate eventTemplate)
    {
        if (eventTemplate != null)
        {
            SetElement(this.Title,                   Lang.Tran(eventTemplate.Name));
            SetElement(this.Desc,                    Lang.Tran(eventTemplate.Desc));
            SetElement(this.EventImage,              eventTemplate.Image);
            SetElement(this.CharacterImage,          eventTemplate.CharacterSprite);
            SetElement(this.CharacterBgImage,        eventTemplate.CharacterBgSprite);
            SetElement(this.EventStampImage,         eventTemplate.MissionStampSprite);
            SetElement(this.AllMissionsComplete,     Lang.Tran(eventTemplate.AllMissionsCompleted));
            SetElement(this.EventCompleted,          Lang.Tran(eventTemplate.EventEnded));

            // A non-empty VehicleSprite is loaded into VehicleImage and shown. Otherwise a tinted
            // image is built from the vehicle prefab and the Vehicle/VehicleCustomImage objects
            // are shown instead.
            if (!string.IsNullOrEmpty(eventTemplate.VehicleSprite))
            {
                SetElement(this.VehicleImage, eventTemplate.VehicleSprite);
                SetVehicleImageActive(true);
            }
            else
            {
                CreateEventVehicleImage(eventTemplate);
                SetVehicleImageActive(false);
            }
        }
    }

    /// <summary>
    /// Shows VehicleImage and hides the other two, or the reverse, for whichever of them are
    /// assigned.
    /// </summary>
    private void SetVehicleImageActive(bool active)
    {
        if (this.VehicleImage != null)
        {
            this.VehicleImage.gameObject.SetActive(active);
        }

        if (this.Vehicle != null)
        {
            this.Vehicle.gameObject.SetActive(!active);
        }

        if (this.VehicleCustomImage != null)
        {
            this.VehicleCustomImage.gameObject.SetActive(!active);
        }
    }

    /// <summary>
    /// Builds a world-space vehicle from the prefab's SpriteRenderer. The decal first copies
    /// placement, sprite and colour from the prefab's VehicleView.LeagueDecal. The template's
    /// DecalSprite and DecalTint then override it, and the decal is hidden when there is no
    /// DecalSprite.
    /// </summary>
    private void CreateEventVehicle(EventTemplate template)
    {
        if (Vehicle == null)
            return;

        var sprite = ResourceCache.Load<SpriteRenderer>(template.EventVehiclePrefab);
        var view = sprite.GetComponent<VehicleView>();

        this.Vehicle.sprite = sprite.sprite;
        // Reading Vehicle.material further down makes Unity hand out a per-renderer copy, so the
        // tint applied there does not alter the prefab's shared material.
        this.Vehicle.material = sprite.sharedMaterial;

        if (VehicleShadow != null)
            VehicleShadow.sprite = sprite.sprite;

        if (VehicleDecal != null)
        {
            VehicleDecal.transform.localPosition = view.LeagueDecal.transform.localPosition;
            VehicleDecal.transform.localScale = view.LeagueDecal.transform.localScale;

            VehicleDecal.sprite = view.LeagueDecal.sprite;
            VehicleDecal.color = view.LeagueDecal.color;

            if (!string.IsNullOrEmpty(template.DecalSprite))
            {
                VehicleDecal.sprite = ResourceCache.Load<Sprite>(template.DecalSprite);
                VehicleDecal.gameObject.SetActive(true);
                // DecalTint is only applied together with a DecalSprite; without one the decal is
                // hidden anyway.
                if (!string.IsNullOrEmpty(template.DecalTint))
                {
                    VehicleDecal.color = StringUtils.GetColorFromHexString(template.DecalTint);
                }
            }
            else
            {
                VehicleDecal.gameObject.SetActive(false);
            }
        }

        // Texture and the three hex colours are applied only when the template names a CarTexture.
        if (!string.IsNullOrEmpty(template.CarTexture))
        {
            TextureUtils.UpdateCustomMaterial(Vehicle.material,
                ResourceCache.Load<Texture>(template.CarTexture), StringUtils.GetColorFromHexString(template.Colour1),
                StringUtils.GetColorFromHexString(template.Colour2), StringUtils.GetColorFromHexString(template.Colour3));
        }
    }

    /// <summary>
    /// UI-image variant of the vehicle. The sprite comes from the prefab, the spec texture from the
    /// prefab material's "_SpecTex", and the car texture and three hex colours come from the
    /// template. All of them are passed to VehicleSpriteUtil.
    /// </summary>
    private void CreateEventVehicleImage(EventTemplate template)
    {
        if (VehicleCustomImage == null)
            return;

        // Get vehicle sprite, material, car Texture, colours
        var sprite = ResourceCache.Load<SpriteRenderer>(template.EventVehiclePrefab);
        var mat = sprite.sharedMaterial;

        this.VehicleCustomImage.sprite = sprite.sprite;

        Texture   carT = ResourceCache.Load<Texture>(template.CarTexture);
        Texture specT = mat.GetTexture("_SpecTex");
        Color   col1  = StringUtils.GetColorFromHexString(template.Colour1);
        Color   col2  = StringUtils.GetColorFromHexString(template.Colour2);
        Color   col3  = StringUtils.GetColorFromHexString(template.Colour3);

        // Set colours and textures for cute images
        VehicleSpriteUtil.SetupColours(VehicleCustomImage.material, carT, specT, col1, col2, col3, 1.0f);
    }


    /// <summary>
    /// A null entry or template switches to the inactive mission root and shows the link button.
    /// Otherwise the active root is shown, the claim image appears only when entry.Complete is set,
    /// and the link button appears only when an override URL is present.
    /// </summary>
    public void Set(MissionEntryTO entry, MissionTemplate template)
    {
        if (entry == null || template == null)
        {
            GameObjectUtils.SetActiveIfExists(this.MissionActiveRoot,   false);
            GameObjectUtils.SetActiveIfExists(this.MissionInactiveRoot, true);
            GameObjectUtils.SetActiveIfExists(this.ExternalUrlButton,   true);
        }
        else // we have a mission
        {
            GameObjectUtils.SetActiveIfExists(this.MissionActiveRoot,   true);
            GameObjectUtils.SetActiveIfExists(this.MissionInactiveRoot, false);
            GameObjectUtils.SetActiveIfExists(this.ClaimButtonImage,    entry.Complete);
            GameObjectUtils.SetActiveIfExists(this.ExternalUrlButton,   (template.EventOverrides != null && !string.IsNullOrEmpty(template.EventOverrides.ExternalLinkUrl)));

            SetElement(this.JobTitle, Lang.Tran(template.Name));
            // The translated description is a format string whose {0} receives the target amount
            // as text.
            SetElement(this.JobDesc, string.Format(Lang.Tran(template.Desc), template.GetAmountAsText()));
            // Progress counts from entry.Start. For example, Start 10, Current 25 and Amount 30
            // give "15/30", with "15/" coloured, and a fill of 15/30 = 0.5.
            SetElement(this.JobProgress, string.Format("<color=#{0}>{1}/</color>{2}",
                                       StringUtils.GetHexFromColor(this.TrackerColor), template.GetAmountAsText(entry.Current - entry.Start), template.GetAmountAsText()));
            // Clamp01 keeps the bar between 0 and 1. Overshooting progress fills it, and positive
            // progress against an Amount of 0 gives infinity, which also clamps to 1.
            SetElementFill(this.JobFiller, Mathf.Clamp01((float)(entry.Current - entry.Start) / template.Amount));

            // One icon slot per reward. With three slots and two rewards, slot 2 is hidden.
            // Rewards beyond the slot count are not shown.
            for (int i = 0; i < ResourceRewards.Length; i++)
            {
                bool hasReward = (template.Rewards.Length > i);
                ResourceRewards[i].gameObject.SetActive(hasReward);
                if (hasReward)
                {
                    // Scaled rewards are computed for the player's current level.
                    int amount = template.RewardsScaleWithLevel ? RewardUtil.GetModifiedCurrencyAmountAtCurrentLevel(template.Rewards[i]) : template.Rewards[i].amount;
                    ResourceRewards[i].Set(template.Rewards[i].type, amount);
                }
            }

            // Cleared so that a mission without overrides leaves no link from a previous mission.
            externalUrl = string.Empty;

            // Each override replaces its image only when non-null. SetElement also ignores empty
            // names.
            if (template.EventOverrides != null)
            {
                // Override event assets.
                if (template.EventOverrides.BackgroundImage != null)
                    SetElement(this.EventImage, template.EventOverrides.BackgroundImage);

                if (template.EventOverrides.CharacterSprite != null)
                    SetElement(this.CharacterImage, template.EventOverrides.CharacterSprite);

                if (template.EventOverrides.CharacterBgSprite != null)
                    SetElement(this.CharacterBgImage, template.EventOverrides.CharacterBgSprite);
                
                if (template.EventOverrides.VehicleSprite != null)
                    SetElement(this.VehicleImage, template.EventOverrides.VehicleSprite);

                if (template.EventOverrides.MissionStampSprite != null)
                    SetElement(this.EventStampImage, template.EventOverrides.MissionStampSprite);
                
                externalUrl = template.EventOverrides.ExternalLinkUrl;
            }
        }

        // The icon gets the mission's ChestReward only when one exists and the profile's
        // RewardCounter says it can still be consumed; otherwise it gets null. The Unity bool
        // check also treats a destroyed icon as absent.
        if (rewardChestAmountIcon)
        {
            rewardChestAmountIcon.Setup(template != null && template.ChestReward != null ? (App.Instance.Profile.RewardCounter.CanConsumeChest(template.ChestReward) ? template.ChestReward : null) : null);
        }
    }

    /// <summary>
    /// Attached as event handler to External Url Button.
    /// </summary>
    public void OnExternalUrlButtonClick()
    {
        // An empty or unset link does nothing.
        if (!string.IsNullOrEmpty(this.externalUrl))
        {
            Application.OpenURL(this.externalUrl);
        }
    }

    /// <summary>
    /// A null span disables the label but keeps its old text; a value rewrites it.
    /// </summary>
    public void SetTime(TimeSpan? timeSpan)
    {
        if (TimeRemaining != null)
            TimeRemaining.enabled = timeSpan.HasValue;

        if (timeSpan.HasValue)
            SetElement(this.TimeRemaining, string.Format(Lang.Tran(RemainingTimeLang, RemainingTimeLangFallback), DateUtils.CreateFriendlyTimeSpanString(timeSpan.Value, string.Empty, false)));
    }

    /// <summary>
    /// Silently skips unassigned labels so optional prefab parts can be left out.
    /// </summary>
    private void SetElement(Text label, string text)
    {
        if (label != null)
            label.text = text;
    }

    private void SetElementFill(Image filler, float progress)
    {
        if (filler != null)
            filler.fillAmount = progress;
    }

    /// <summary>
    /// Skips when the image is unassigned or the name is empty, leaving the current sprite.
    /// </summary>
    private void SetElement(Image image, string sprite)
    {
        if (image != null && !string.IsNullOrEmpty(sprite))
        {
            ResourceCache.LoadSpriteIntoImage(sprite, image);
        }
    }
}
