/*
 * Displays one resource's amount and icon, with an optional capacity and progress bar, and can
 * follow a profile resource as it changes. OnEnable subscribes to app-wide load and buff events
 * and to language changes, then runs Setup with the current profile, which moves the
 * ResourceChangedEvent listener onto that profile. OnDisable undoes each of these. Set handles
 * every resource amount: it either writes the label at once or, for an increase with tallying on,
 * queues UpdateAmountSequence on a sequence runner driven by the coroutine runner that Awake adds.
 * lastAmount carries the shown value between calls and is where each tally starts.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.ui;
using pelvotro.unityui;
using pelvotro.utils;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ResourceSymbol : MonoBehaviour, IPoolableGameObject
{
    [UISymbolField]
    public ResourceType AutoTrackResource;
    [UISymbolField]
    public float TallyDuration;
    [UISymbolField]
    public float TallyDelay;
    [UISymbolField]
    public bool TallyPop;
    [UISymbolField]
    [SerializeField]
    private TextExplosion addedVfxPrefab;
    [UISymbolField]
    [SerializeField]
    private TextExplosion bonusAddedVfxPrefab;
    [SerializeField]
    private Transform bonusAddedVfxSpawnLocation;
    [UISymbolField]
    [SerializeField]
    private bool showAvailableCapacity;



    protected PlayerProfile Profile;
    [SerializeField]
    protected Text NameAndAmountLabel;
    [SerializeField]
    protected Text AmountLabel;
    [SerializeField]
    protected Image ResourceIcon;
    [SerializeField]
    protected Image[] ResourceIcons;
    [SerializeField]
    private Image resourceProgress;

    public PooledGameObject PooledObject { get; private set; }
    [UISymbolField]
    public ResourceType BonusResource;
    [SerializeField]
    private UIAnimSequence bonusActivated;
    [SerializeField]
    private UIAnimSequence bonusFinished;
    [SerializeField]
    private Text[] bonusAmounts;
    [UISymbolField]
    [SerializeField]
    private float BonusDelay;

    /// <summary>
    /// Holds the queued UpdateAmountSequence calls. It is activated in OnEnable with
    /// coroutineRunner, which Awake creates, and Unity runs Awake before OnEnable.
    /// </summary>
    private SequenceRunner sequenceRunner = new SequenceRunner();
    private ResourceType lastType;
    /// <summary>
    /// Last amount shown or being tallied toward. A value of 0 means nothing has been shown yet, so
    /// the next Set skips the tally and writes the value directly.
    /// </summary>
    private long lastAmount;

    private PangolinCoroutineRunner coroutineRunner;

    protected virtual void Awake()
    {
        // PooledObject is added only if it is missing, while a new coroutine runner is added on
        // every Awake.
        PooledObject = gameObject.AddMissingComponent<PooledGameObject>();

        this.coroutineRunner = gameObject.AddComponent<PangolinCoroutineRunner>();
    }

    void OnEnable()
    {
        App.Instance.Bus.AddListener<LoadEvent>(HandleLoadEvent);
        App.Instance.Bus.AddListener<BuffsChangedEvent>(HandleBuffsChanged);

        DeviceSettings.LanguageChanged += this.OnLanguageChange;

        Setup(App.Instance.Profile);

        sequenceRunner.Activate(coroutineRunner);
    }

    void OnDisable()
    {
        App.Instance.Bus.RemoveListener<LoadEvent>(HandleLoadEvent);
        App.Instance.Bus.RemoveListener<BuffsChangedEvent>(HandleBuffsChanged);

        DeviceSettings.LanguageChanged -= this.OnLanguageChange;

        RemoveAutoTrack();
    }

    void OnLanguageChange(string language)
    {
        // Runs Set again with the last values so that the translated resource name in
        // NameAndAmountLabel is refreshed.
        this.Set(lastType, (int) lastAmount);
    }

    private void RemoveAutoTrack()
    {
        if (AutoTrackResource != ResourceType.None &&
            this.Profile != null)
        {
            this.Profile.EventBus.RemoveListener<ResourceChangedEvent>(HandleProfileChanged);
        }
    }

    void HandleLoadEvent(LoadEvent load)
    {
        Setup(load.profile);
    }

    void HandleBuffsChanged(BuffsChangedEvent obj)
    {
        AutoUpdateBonusFromProfile();
    }

    void Setup(PlayerProfile playerProfile)
    {
        // Detaches from the previous profile's event bus before Profile is replaced; otherwise the
        // old profile would keep updating this symbol.
        RemoveAutoTrack();

        Profile = playerProfile;
        if (AutoTrackResource != ResourceType.None)
        {
            AutoUpdateFromProfile(AutoTrackResource);
        }

        AutoUpdateBonusFromProfile();
    }

    void AutoUpdateBonusFromProfile()
    {
        // The multiplier label is shown only when the permanent bonus is positive. For example, a
        // bonus of 50 gives (50 + 100) / 100 = 1.5 before it is formatted into x[Number].
        if (bonusActivated)
        {
            int bonus = Profile.Buffs.GetPermanentBonusForResource(BonusResource);
            bool activated = bonus > 0;
            bonusActivated.SetActiveIfExists(activated);

            if (activated && bonusAmounts != null)
            {
                foreach (Text tBonusAmount in bonusAmounts)
                {
                    if (tBonusAmount)
                    {
                        tBonusAmount.text = Lang.Tran("times-number", "Number", StringUtils.AddCommasToFloat((bonus + 100f) / 100f, 0), "x[Number]");
                    }
                }
            }
        }
    }

    void AutoUpdateFromProfile(ResourceType type)
    {
        AutoTrackResource = type;
        // Removing the handler first keeps repeated calls from registering it twice.
        this.Profile.EventBus.RemoveListener<ResourceChangedEvent>(HandleProfileChanged);
        this.Profile.EventBus.AddListener<ResourceChangedEvent>(HandleProfileChanged, this.gameObject);

        Set(AutoTrackResource, this.Profile.Resources.Get(AutoTrackResource));
    }

    public void SetTrackResource(ResourceType currency)
    {
        RemoveAutoTrack();

        AutoTrackResource = currency;
        if (AutoTrackResource != ResourceType.None)
        {
            AutoUpdateFromProfile(AutoTrackResource);
        }

        AutoUpdateBonusFromProfile();
    }

    /// <summary>
    /// Events for other resource types are ignored.
    /// </summary>
    protected virtual void HandleProfileChanged(ResourceChangedEvent change)
    {
        if (change.type == AutoTrackResource)
        {
            Set(AutoTrackResource, change.newValue);
        }
    }

    public void SetChestHack(ChestTemplate chestTemplate)
    {
        LoadResourceIcon(GetChestResourceIcon(chestTemplate));
        if (AmountLabel)
        {
            AmountLabel.text = StringUtils.AddCommasToInt(chestTemplate.ChestValueAmount);
        }
    }

    private static string GetChestResourceIcon(ChestTemplate chestTemplate)
    {
        // Prefers ChestValueSprite, then Icon, and returns null when both are empty.
        string resourcePath = null;
        if (!string.IsNullOrEmpty(chestTemplate.ChestValueSprite))
        {
            resourcePath = chestTemplate.ChestValueSprite;
        }
        else if (!string.IsNullOrEmpty(chestTemplate.Icon))
        {
            resourcePath = chestTemplate.Icon;
        }
        return resourcePath;
    }

    public void Set(PlayerBuffTemplate buffTemplate)
    {
        if (ResourceIcon)
        {
            var tag = buffTemplate.Tag;
            if (tag != null)
                LoadResourceIcon(buffTemplate.Tag.icon);
        }
        if (AmountLabel)
        {
            AmountLabel.text = StringUtils.AddCommasToInt(buffTemplate.RaceAmountLimit);
        }
    }

    private void LoadResourceIcon(string resourcePath)
    {
        ResourceCache.LoadSpriteIntoImage(resourcePath, ResourceIcon);
        if (ResourceIcons != null)
        {
            foreach (var image in ResourceIcons)
            {
                ResourceCache.LoadSpriteIntoImage(resourcePath, image);
            }
        }
    }

    private void SetResourceIcon(Sprite sprite)
    {
        if (ResourceIcon)
        {
            ResourceIcon.sprite = sprite;
        }
        if (ResourceIcons != null)
        {
            foreach (var image in ResourceIcons)
            {
                if (image)
                {
                    image.sprite = sprite;
                }
            }
        }
    }

    public virtual void Set(ResourceType type, int amount, int delta = 0, int bonusDelta = 0)
    {
        lastType = type;

        if (NameAndAmountLabel)
        {
            NameAndAmountLabel.text = GameConfigHandler.Instance.GetResourceName(type) + ": " + amount;
        }

        SetResourceIcon(GameConfigHandler.Instance.GetResourceSprite(type));

        if (AmountLabel)
        {
            // Tallies only when TallyDuration is set, an amount was already shown and the new
            // amount is larger. A first value, a decrease or an equal amount is written at once.
            if (TallyDuration > 0 && lastAmount != 0 && amount > lastAmount)
            {
                sequenceRunner.QueueAppend(UpdateAmountSequence, type, amount, delta, bonusDelta);
            }
            else
            {
                string format;
                int cap = CalculateCap(type, out format);
                SetAmountNow(amount, format, cap);
            }
        }
    }

    private int CalculateCap(ResourceType type, out string format)
    {
        // A cap of -1 means there is no cap: the label shows just the amount and the progress bar
        // is emptied.
        format = "{0}";
        int cap = -1;
        if (showAvailableCapacity)
        {
            PlayerProfile profile = App.Instance.Profile;
            cap = profile.Resources.GetCap(type);
            // For EventCurrency1, the cap becomes the cost of the first active shop item priced in
            // that currency, if there is one.
            if (type == ResourceType.EventCurrency1)
            {
                IEnumerable<ShopItemTemplate> activeShopItems = profile.Shop.GetActiveShopItems();
                ShopItemTemplate shopItemTemplate = activeShopItems.FirstOrDefault(s => s.Cost != null && s.Cost.type == type);
                if (shopItemTemplate != null)
                {
                    cap = shopItemTemplate.Cost.amount;
                }
            }
            if (cap != -1)
            {
                // For example, a cap of 500 gives the format "{0}<size=30>/500</size>", so the
                // amount is followed by /500 in smaller type.
                format = "{0}" + string.Format("<size=30>/{0}</size>", cap);
            }
        }
        return cap;
    }

    private IEnumerator UpdateAmountSequence(ResourceType type, int amount, int delta, int bonusDelta)
    {
        string format;
        int cap = CalculateCap(type, out format);

        // The first tally runs after TallyDelay, from lastAmount to the amount without the bonus.
        // For example, with lastAmount 100, amount 160 and bonusDelta 20, this step tallies 100 to
        // 140 and the bonus step tallies 140 to 160.
        AmountLabel.DoCountScore(lastAmount, amount - bonusDelta, this.TallyDuration, format, true, this.resourceProgress, cap).SetDelay(this.TallyDelay);
        // Updated as soon as the animation starts, so Set and the next queued run read this target
        // value rather than the number on screen.
        this.lastAmount = amount;

        if (addedVfxPrefab)
        {
            var textExplosion = Instantiate(addedVfxPrefab, transform);
            textExplosion.Setup(delta);
        }

        yield return new WaitForSeconds(TallyDuration);

        if (TallyPop)
        {
            // Pops the symbol to 125% of its size and eases it back to normal over 0.45 seconds.
            transform.localScale = Vector3.one * 1.25f;
            transform.DOScale(Vector3.one, 0.45f);
        }

        // give the user time to read what they just got
        if (bonusDelta > 0)
        {
            yield return new WaitForSeconds(BonusDelay);

            // The second tally adds the bonus part on top of the first, using the same format and
            // cap.
            AmountLabel.DoCountScore(amount - bonusDelta, amount, TallyDuration, format, true, resourceProgress, cap);

            if (bonusActivated)
            {
                bonusActivated.OnTriggerSequence();
            }
            if (bonusAddedVfxPrefab)
            {
                var textExplosion = Instantiate(bonusAddedVfxPrefab, transform);
                // Placed at bonusAddedVfxSpawnLocation when it is set, otherwise at this symbol,
                // with its scale reset to 1.
                textExplosion.transform.position = (bonusAddedVfxSpawnLocation ?? transform).transform.position;
                textExplosion.transform.localScale = new Vector3(1f, 1f, 1f);
                textExplosion.Setup(delta);
            }

            if (bonusFinished)
            {
                // bonusFinished plays one TallyDuration after the bonus tally starts.
                yield return new WaitForSeconds(TallyDuration);
                bonusFinished.OnTriggerSequence();
            }
        }
    }

    private void SetAmountNow(int amount, string format, int cap)
    {
        AmountLabel.text = string.Format(format, ScoreTracker.GetCommaShortenedScore(amount));

        if (resourceProgress)
        {
            // The fill is amount / cap, so 250 / 500 gives 0.5. With no cap the bar is empty.
            resourceProgress.fillAmount = cap != -1 ? (float) amount / cap : 0f;
        }
        this.lastAmount = amount;
    }

    public void OnSymbolUpdated()
    {
        if (AutoTrackResource != ResourceType.None)
        {
            // Shows a fixed amount of 1000000 for the tracked type.
            Set(AutoTrackResource, 1000000);
        }
    }

    public void OnPoolAwake()
    {
    }

    public void OnPoolSleep()
    {
    }

    /// <summary>
    /// Explicit interface member that gives the pool this component's GameObject.
    /// </summary>
    GameObject IPoolableGameObject.gameObject
    {
        get { return gameObject; }
    }
}
