/*
 * Tints a set of graphics with a holiday tier's flavour colour while keeping each graphic's own
 * alpha; the index overload picks the flavour through ElementAtClamped and forwards to the flavour
 * overload.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using TorviNex.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayTierTinter : MonoBehaviour
    {
        [SerializeField] private Graphic[] tintables = null;

        public void Setup( HolidayConfig holidayConfig, int tierIndex )
        {
            Setup( holidayConfig.flavour.tiers.ElementAtClamped( tierIndex ) );
        }

        public void Setup( HolidayRewardTierFlavour flavour )
        {
            if( flavour != null )
            {
                // The colour is stored without a leading hash. A value that fails to parse leaves
                // every graphic unchanged, and null entries in tintables are skipped.
                if( ColorUtility.TryParseHtmlString( '#' + flavour.colour, out Color colour ) )
                {
                    foreach( Graphic tintable in tintables )
                    {
                        if (tintable)
                        {
                            Color curColor = tintable.color;
                            tintable.color = new Color( colour.r, colour.g, colour.b, curColor.a );
                        }
                    }
                }
            }
        }
    }
}
