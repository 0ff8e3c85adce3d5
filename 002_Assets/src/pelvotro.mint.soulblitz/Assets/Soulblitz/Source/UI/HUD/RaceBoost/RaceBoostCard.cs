/*
 * Shows a boost template's image and tints a set of graphics with the template's background
 * colour. Setup must run before Refresh, because Refresh reads the template.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HUD.RaceBoost
{
    public class RaceBoostCard : MonoBehaviour
    {
        [SerializeField] private Image boostImage;
        [SerializeField] private Graphic[] boostRecoloureds;

        internal RaceBoostTemplate template;

        public void Setup(RaceBoostTemplate template)
        {
            Logger.InfoCh("RaceBoost", "RaceBoostCard.Setup");
            this.template = template;
            Refresh();
        }

        internal void Refresh()
        {
            if (boostImage)
            {
                ResourceCache.LoadSpriteIntoImage(template.image, boostImage, ResourceCache.Scope.Permanent);
            }

            // The stored colour has no '#', so one is prefixed before HTML parsing. If parsing
            // fails, no graphic is recoloured, and null entries are skipped.
            if (boostRecoloureds != null && ColorUtility.TryParseHtmlString('#' + template.backgroundColour,
                out Color backgroundColour))
            {
                foreach (var boostRecoloured in boostRecoloureds)
                {
                    if (boostRecoloured)
                    {
                        boostRecoloured.color = backgroundColour;
                    }
                }
            }
        }
    }
}
