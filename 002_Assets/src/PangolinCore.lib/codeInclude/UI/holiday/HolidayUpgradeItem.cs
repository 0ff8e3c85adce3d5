/*
 * Shows one holiday vehicle upgrade as a row with its name, icon, cost and level, plus either a
 * purchase button or a purchased marker. Setup stores the profile, the upgrade and the current
 * holiday, fills the fixed parts once and then calls RefreshStatus. RefreshStatus calls
 * PlayerHolidayUpgrades.BuyUpgrade with OpTypes.Fake and derives every status widget from the
 * result code it returns. Resource changes, holiday state changes and VehicleUpgraded events for
 * the same upgrade type all rerun RefreshStatus. The purchase button calls BuyUpgrade with
 * OpTypes.Real.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.model.profile;
using UnityEngine;
using UnityEngine.UI;

public class HolidayUpgradeItem : MonoBehaviour
{
    [SerializeField] private Text nameLabel = null;
    [SerializeField] private Text levelLabel = null;
    [SerializeField] private Image itemIcon = null;
    [SerializeField] private AspectRatioFitter itemIconFitter = null;
    [SerializeField] private ResourceSymbol costSymbol = null;
    [SerializeField] private ButtonSymbol helpButton = null;

    [SerializeField] private ButtonSymbol purchaseButton = null;
    [SerializeField] private GameObject alreadyPurchasedRoot = null;
    [SerializeField] private RoosterSymbol availableRooster = null;

    private HolidayVehicleUpgrade upgrade;
    private HolidayConfig currentHoliday;
    private PlayerProfile player;

    /// <summary>
    /// RefreshStatus reads player, upgrade and currentHoliday, which Setup assigns, so the row
    /// relies on Setup being called straight after instantiation, as HolidayUpgradePanel.Refresh
    /// does.
    /// </summary>
    protected void Awake( )
    {
        helpButton.SetOnClick( OnHelpClick );
        purchaseButton.SetOnClick( OnPurchase );
        App.Instance.Bus.AddListener<ResourceChangedEvent>( HandleResourceChanged, gameObject );
        App.Instance.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );
    }

    private void OnHelpClick( )
    {
        // Help is requested only when the upgrade defines a help key. The translated text goes out
        // on the profile's event bus, not on App.Instance.Bus.
        if( upgrade != null && upgrade.help != null )
        {
            App.Instance.Profile.EventBus.Fire( new HelpTextRequest( ) {text = Lang.Tran( upgrade.help )} );
        }
    }

    private void HandleResourceChanged( ResourceChangedEvent resourceChange )
    {
        RefreshStatus( );
    }

    private void HandleHolidayStateChange( HolidayStateChange stateChange )
    {
        RefreshStatus( );
    }

    private void OnPurchase( )
    {
        var result = player.HolidayUpgrades.BuyUpgrade( currentHoliday, upgrade, OpTypes.Real );
        // Only Error_CannotAfford gets a response here; with any other result code this method
        // returns without further action.
        if( result == PlayerHolidayUpgrades.BuyUpgradeResult.Error_CannotAfford )
        {
            // The dialog gets the holiday shop and the upgrade cost. Its first callback repeats
            // the Real purchase, and the last one shows the cannot-afford dialog without a shop
            // button.
            InsufficentFundsDialog.TryPromptPurchase( player.HolidayShop, upgrade.cost, ( ) =>
            {
                player.HolidayUpgrades.BuyUpgrade( currentHoliday, upgrade, OpTypes.Real );
            }, null, () => {ConfirmDialog.ShowCannotAffordWithoutGoToShopButton( ); }, currentHoliday );
        }
    }

    internal void Setup( PlayerProfile player, HolidayVehicleUpgrade upgradeOption )
    {
        this.player = player;
        // This listens on the profile's upgrade bus, unlike the App.Instance.Bus listeners added
        // in Awake.
        this.player.HolidayUpgrades.UpgradeBus.AddListener<VehicleUpgraded>( HandleVehicleUpgraded, gameObject );
        upgrade = upgradeOption;
        // currentHoliday is captured once here and reused by every later RefreshStatus and
        // purchase.
        currentHoliday = player.Holidays.GetCurrentHoliday( );

        if( nameLabel )
        {
            nameLabel.text = Lang.Tran( upgradeOption.name );
        }

        RefreshStatus( );

        if( itemIcon != null && !string.IsNullOrEmpty( upgradeOption.icon ) )
        {
            Sprite sprite = ResourceCache.Load<Sprite>( upgradeOption.icon );
            if( sprite != null )
            {
                itemIcon.sprite = sprite;
                if( itemIconFitter )
                {
                    // Matches the fitter to the sprite's own proportions; for example, a 128x64
                    // rect gives an aspect ratio of 2.
                    itemIconFitter.aspectRatio = sprite.rect.width / sprite.rect.height;
                }
            }

            // The icon is hidden when the sprite fails to load, instead of showing an empty image.
            itemIcon.enabled = ( sprite != null );
        }

        if( costSymbol != null && upgradeOption.cost != null )
        {
            costSymbol.Set( upgradeOption.cost.type, upgradeOption.cost.amount );
        }

        if( levelLabel )
        {
            int currentLevel = upgradeOption.level;
            // Level 0 hides the label. Otherwise the shown number is one more than the stored
            // level, so level 1 displays as 2, formatted by StringUtils.AddCommasToInt.
            bool showLevel = currentLevel > 0;
            GameObjectUtils.SetActiveIfExists( levelLabel, showLevel );

            if( showLevel )
            {
                levelLabel.text = Lang.Tran( "level-number", "Level", StringUtils.AddCommasToInt( currentLevel + 1 ) );
            }
        }
    }

    private void RefreshStatus( )
    {
        // The OpTypes.Fake call is used only for its result code. Error_AlreadyPurchased swaps the
        // buy button for the purchased marker, and Success lights the availability rooster.
        PlayerHolidayUpgrades.BuyUpgradeResult result = player.HolidayUpgrades.BuyUpgrade( currentHoliday, upgrade, OpTypes.Fake );
        bool purchased = result == PlayerHolidayUpgrades.BuyUpgradeResult.Error_AlreadyPurchased;

        GameObjectUtils.SetActiveIfExists( purchaseButton, !purchased );
        GameObjectUtils.SetActiveIfExists( alreadyPurchasedRoot, purchased );

        if( availableRooster )
        {
            availableRooster.Setup( result == PlayerHolidayUpgrades.BuyUpgradeResult.Success );
        }

        if( purchaseButton )
        {
            HolidayState holidayState = player.Holidays.GetHolidayState( currentHoliday, player.Time.GetUtcNow( ) );
            // While the upgrade is unpurchased, the button stays visible in every holiday state
            // but can be clicked only while the holiday is Running.
            purchaseButton.Interactable = holidayState == HolidayState.Running;
        }
    }

    private void HandleVehicleUpgraded( VehicleUpgraded upgradeEvent )
    {
        // VehicleUpgraded events for other upgrade types are ignored.
        if( upgradeEvent.type == upgrade.upgradeType )
        {
            RefreshStatus( );
        }
    }
}
