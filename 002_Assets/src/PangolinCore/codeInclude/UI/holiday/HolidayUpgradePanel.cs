/*
 * Lists the current holiday's vehicle upgrades as HolidayUpgradeItem rows inside a scroll view,
 * and shows the player's holiday vehicle. Every OnEnable rebuilds the panel from scratch. The
 * rebuild initialises the vehicle view, destroys the rows from the previous build and instantiates
 * one row per upgrade that has a cost. Each new row gets the profile and its upgrade through
 * Setup.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.ui.Garage;
using DG.Tweening;
using UnityEngine;

public class HolidayUpgradePanel : MonoBehaviour
{
    [SerializeField] private HolidayUpgradeItem holidayUpgradeItemPrefab = null;
    [SerializeField] private Transform content = null;
    [SerializeField] private UnityEngine.UI.ScrollRect scrollRect = null;
    [SerializeField] private VehicleItemContainer vehicleItem = null;


    /// <summary>
    /// Rows created by the last Refresh, kept so that the next Refresh can destroy them.
    /// </summary>
    private readonly List<HolidayUpgradeItem> upgradeUis = new List<HolidayUpgradeItem>( );

    [Header( "Drone Unlock Animation Options" )]
    [SerializeField] private float automaticScrollTime = .3f;
    [SerializeField] private Ease automaticScrollEase = Ease.InOutSine;

    private void OnEnable( )
    {
        Refresh( );
    }

    private void Refresh( )
    {
        var profile = App.Instance.Profile;
        // Refresh dereferences holiday.mechanics, so it expects a current holiday whenever the
        // panel is enabled.
        var holiday = profile.Holidays.GetCurrentHoliday( );
        if( vehicleItem )
        {
            // Shows the player's current holiday vehicle when one is set, otherwise the holiday's
            // configured playerVehicle.
            if( profile.HolidayUpgrades.CurrentVehicle != null )
            {
                vehicleItem.Init( profile.HolidayUpgrades.CurrentVehicle, profile.HolidayUpgrades );
            }
            else
            {
                vehicleItem.Init(holiday.mechanics.playerVehicle, profile.HolidayUpgrades);
            }
        }

        var upgrades = holiday.mechanics.GetVehicleUpgrades( );

        foreach( HolidayUpgradeItem ui in upgradeUis )
        {
            GameObjectUtils.Destroy( ui.gameObject );
        }

        upgradeUis.Clear( );

        foreach( HolidayVehicleUpgrade upgrade in upgrades )
        {
            // Upgrades without a cost get no row, so the row count can be lower than the upgrade
            // count.
            if( upgrade.cost == null )
            {
                continue;
            }

            // With worldPositionStays false, the row is placed relative to content. Setup runs
            // straight after instantiation, so the row's fields are set before its event handlers
            // call RefreshStatus.
            var item = Instantiate( holidayUpgradeItemPrefab, content, false );
            item.Setup( profile, upgrade );
            upgradeUis.Add( item );
        }
    }


    private void ScrollToItem( HolidayUpgradeItem item, float duration = 0 )
    {
        RectTransform trans = ( content as RectTransform );
        RectTransform ui = item.transform as RectTransform;
        RectTransform scrollTransform = scrollRect.viewport.transform as RectTransform;

        var contentCorners = new Vector3[4];
        trans.GetWorldCorners( contentCorners );

        var itemCorners = new Vector3[4];
        ui.GetWorldCorners( itemCorners );

        var scrollCorners = new Vector3[4];
        scrollTransform.GetWorldCorners( scrollCorners );

        float contentBottom = contentCorners[0].y; //bottom left
        float contentTop = contentCorners[1].y; //top left

        float totalContentHeight = contentTop - contentBottom;
        float viewportHeight = scrollCorners[1].y - scrollCorners[0].y;
        float itemBottom = itemCorners[0].y; //bottom left

        if( totalContentHeight <= 0 || viewportHeight <= 0 )
        {
            return;
        }

        float normalizedOffset = Mathf.Clamp01( ( itemBottom - contentBottom ) / ( totalContentHeight ) );

        if( duration == 0 )
        {
            scrollRect.verticalNormalizedPosition = normalizedOffset;
        }
        else
        {
            DOTween
                .To( x => { scrollRect.verticalNormalizedPosition = x; },
                    scrollRect.verticalNormalizedPosition, normalizedOffset, duration )
                .SetEase( automaticScrollEase );
        }
    }
}
