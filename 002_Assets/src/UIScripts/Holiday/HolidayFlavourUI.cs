/*
 * Applies a holiday's flavour — translated texts, sprites and an accent colour — to a set of
 * optional serialized UI references. Setup stores the flavour, fills each label, loads the
 * sprites, fits the banner's aspect ratio, then shifts shadows, outlines and graphics to the
 * accent hue. When automatic is set, Start calls Setup with the current holiday's flavour;
 * otherwise the owner must call Setup itself. The rules button reads the stored flavour, so it
 * shows the rules of the most recent Setup.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday {
public class HolidayFlavourUI : MonoBehaviour {
    [SerializeField] private Text holidayName = default;
    [SerializeField] private Text holidaySlogan = default;
    [SerializeField] private Text holidayHype = default;
    [SerializeField] private Image holidayBanner = default;
    [SerializeField] private AspectRatioFitter holidayBannerAspectRatio = default;
    [SerializeField] private Image backgroundWash = default;
    [SerializeField] private Text rewardCongrats = default;
    [SerializeField] private Text ticketOriginCode = default;
    [SerializeField] private Text ticketDestinationCode = default;
    [SerializeField] private Text ticketDestinationName = default;
    [SerializeField] private Text raceIntroText = default;
    [SerializeField] private Text startingSoonText = default;
    [SerializeField] private Text missedRegistrationText = default;
    [SerializeField] private Text processingResultsText = default;
    [SerializeField] private Text finishedText = default;
    [SerializeField] private ButtonSymbol rulesPopupButton = default;
    /// <summary>
    /// When true, Start fills the UI from the current holiday, and does nothing if there is none.
    /// </summary>
    [SerializeField] private bool automatic = false;

    /// <summary>
    /// Assigned by Setup; ShowRulesPopup and ApplyRecolours read it.
    /// </summary>
    private HolidayFlavour flavour = null;
    [SerializeField] private Shadow[] outlineRecolours = null;
    [SerializeField] private Shadow[] shadowRecolours = null;
    [SerializeField] private Graphic[] graphicRecolours = null;
    [SerializeField] private Image[] ticketsBackgroundImages = null;
    [SerializeField] private Image[] topBottomBorderBanner = null;
    [SerializeField] private Image[] loadingBanner = null;
    [SerializeField] private Image[] accentButtonSprite = null;

    void Start() {
        if (this.automatic) {
            var currentHoliday = GameConfigHandler.Instance.GetCurrentHoliday();
            if (currentHoliday != null) {
                Setup(currentHoliday.flavour);
            }
        }

        if (rulesPopupButton) {
            rulesPopupButton.SetOnClick(this.ShowRulesPopup);
        }
    }

    private void ShowRulesPopup() {
        // Shows the flavour's translated rules with an OK button using the MoreInfoDialog prefab.
        ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters(Lang.Tran(this.flavour.rulesText), Lang.Tran("button-ok"), null, null, "UIPrefabs/MoreInfoDialog", string.Empty));
    }

    public void Setup(HolidayFlavour flavour) {
        this.flavour = flavour;

        // SetText skips unassigned labels, so any text field may be left empty in the prefab.
        SetText(this.holidayName, flavour.name);
        SetText(this.holidayHype, flavour.hypeText);
        SetText(this.holidaySlogan, flavour.sloganText);

        SetText(this.rewardCongrats, flavour.holidayRewardCongrats);

        SetText(this.ticketOriginCode, flavour.ticketOriginCode);
        SetText(this.ticketDestinationCode, flavour.ticketDestinationCode);
        SetText(this.ticketDestinationName, flavour.ticketDestinationName);

        SetText(this.raceIntroText, flavour.raceIntroText);

        SetText(this.holidayName, flavour.name);

        SetText(this.startingSoonText, flavour.startingSoonText);
        SetText(this.missedRegistrationText, flavour.missedRegistrationText);
        SetText(this.processingResultsText, flavour.processingResultsText);
        SetText(this.finishedText, flavour.finishedText);

        // The ratio is read from whatever sprite the image holds right after the load call: a
        // 512x256 sprite gives 2.
        ResourceCache.LoadSpriteIntoImage(flavour.bannerImage, this.holidayBanner);
        if (this.holidayBannerAspectRatio && this.holidayBanner) {
            var spr = this.holidayBanner.sprite;
            if (spr) {
                this.holidayBannerAspectRatio.aspectRatio = spr.rect.width / spr.rect.height;
            }
        }
        ResourceCache.LoadSpriteIntoImage(flavour.backgroundWashImage, this.backgroundWash);
        // These overloads fill every image in an array and use the Permanent cache scope.
        ResourceCache.LoadSpriteIntoImage(flavour.ticketsBackground, this.ticketsBackgroundImages, ResourceCache.Scope.Permanent);
        ResourceCache.LoadSpriteIntoImage(flavour.topBottomBorderBanner, this.topBottomBorderBanner, ResourceCache.Scope.Permanent);
        ResourceCache.LoadSpriteIntoImage(flavour.loadingBanner, this.loadingBanner, ResourceCache.Scope.Permanent);
        ResourceCache.LoadSpriteIntoImage(flavour.accentButtonSprite, this.accentButtonSprite, ResourceCache.Scope.Permanent);

        ApplyRecolours();
    }

    private void ApplyRecolours() {
        // The accent colour is parsed only when at least one recolour list has entries.
        if (
            (this.shadowRecolours != null && this.shadowRecolours.Length > 0) ||
            (this.outlineRecolours != null && this.outlineRecolours.Length > 0) ||
            (this.graphicRecolours != null && this.graphicRecolours.Length > 0)
        ) {
            Color primaryAccentBaseColour;
            // The config stores the colour without a leading '#', so one is added before parsing,
            // as in "FF8000".
            ColorUtility.TryParseHtmlString("#" + this.flavour.accentColour, out primaryAccentBaseColour);
            // Only the hue of the accent is kept; targetS and targetV are overwritten for each
            // element below.
            Color.RGBToHSV(primaryAccentBaseColour, out var targetH, out var targetS, out var targetV);
            if (this.shadowRecolours != null) {
                foreach (var element in this.shadowRecolours) {
                    if (element) {
                        // Each element keeps its own saturation, value and alpha and takes only
                        // the accent hue, so a grey with saturation 0 stays grey.
                        Color.RGBToHSV(element.effectColor, out var _, out targetS, out targetV);
                        var newColour = Color.HSVToRGB(targetH, targetS, targetV, false);
                        newColour.a = element.effectColor.a;
                        element.effectColor = newColour;
                    }
                }
            }
            if (this.outlineRecolours != null) {
                foreach (var element in this.outlineRecolours) {
                    if (element) {
                        Color.RGBToHSV(element.effectColor, out var _, out targetS, out targetV);
                        var newColour = Color.HSVToRGB(targetH, targetS, targetV, false);
                        newColour.a = element.effectColor.a;
                        element.effectColor = newColour;
                    }
                }
            }

            if (this.graphicRecolours != null) {
                foreach (var element in this.graphicRecolours) {
                    if (element) {
                        Color.RGBToHSV(element.color, out var _, out targetS, out targetV);
                        var newColour = Color.HSVToRGB(targetH, targetS, targetV, false);
                        newColour.a = element.color.a;
                        element.color = newColour;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Translates and assigns the text only when the label exists.
    /// </summary>
    private static void SetText(Text textLabel, sharedlang.Translation tran) {
        if (textLabel) {
            textLabel.text = Lang.Tran(tran);
        }
    }
}
}
