using System.Collections;
using DG.Tweening;
using pangolin.Utility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is one row of a MissionDisplayWidget. Empty slots are built from the same class with a null
/// Mission.
/// </summary>
public class MissionDisplayElement : MonoBehaviour
{
    // Image element to sho the Mission icon
    public Image Picture;
    // Text element to show the Mission name
    public Text Name;
    // Text element to show the Mission description
    public Text Desc;
    // text element to show the Mission tracker
    public Text Tracker;
    public Color TrackerColor = Color.green;
    // Transform that holds the stars UI element
    public Transform StarGrid;
    // Prefab for the stars UI element
    public GameObject StarElementPrefab;
    // Resource symbol prefab for the rewards
    public ResourceSymbol CurrencySymbol;
    // The rect transform where the rewards are added to the UI. Makes the rewards show move towards here as an animation
    public RectTransform CurrencyHolder;
    // Image element that shows the check when the Mission is complete
    public Image Check;
    // Image element that shows the "uncheck" check we use to inform the user(the rooster)
    public Image Rooster;
    public Button Button;
    public RectTransform TransitionRoot;

    public UIAnimSequence CompleteSequence;

    // Recharge elements for bonuses or not
    public MissionDisplayRecharge RechargeBoosted;
    public MissionDisplayRecharge RechargeNormal;
    public Image MissionProgressFiller;

    // The Mission at this position
    public PlayerMissions.MissionEntry Mission {
        get; private set;
    }

    // The Mission widget that contains us
    public MissionDisplayWidget Menu {
        get; private set; 
    }

    // The reference to the player's profile
    private PlayerProfile Profile;

    // The number of empty Missions that follow after this point
    private int rechargeCount;

    public Vector2 StartAnchorPos {
        get; private set;
    }

    void Awake()
    {
        // This is captured in Awake, before any slide-in tween moves TransitionRoot, so every
        // Refresh slides back to the layout position.
        StartAnchorPos = TransitionRoot.anchoredPosition;
        if (Button != null)
        {
            // The listener added here is removed in OnDestroy.
            Button.onClick.AddListener(Complete);
        }
    }

    void OnDestroy()
    {
        if (Button != null)
        {
            Button.onClick.RemoveListener(Complete);
        }
    }

    /// <summary>
    /// Initialises the Mission UI element.
    /// </summary>
    /// <param name="profile">The player's profile</param>
    /// <param name="menu">The parent Mission UI element</param>
    /// <param name="mission">The mission in this item</param>
    /// <param name="duration">Duration of the animation</param>
    /// <param name="delay">Delay of the animation</param>
    public void Init(PlayerProfile profile, MissionDisplayWidget menu, PlayerMissions.MissionEntry mission, float duration, float delay)
    {
        Profile = profile;
        Mission = mission;
        Menu = menu;
        Refresh(duration, delay);
    }

    /// <summary>
    /// Refreshes the UI for this mission
    /// </summary>
    public void Refresh(float duration, float delay)
    {
        // With a null Mission (an empty slot) no content is filled in, but the slide-in below
        // still runs.
        if (Mission != null)
        {
            if (Name != null)
            {
                Name.text = Lang.Tran(Mission.Template.Name);
            }
            if (Desc != null)
            {
                Desc.text = string.Format(Lang.Tran(Mission.Template.Desc), Mission.Template.GetAmountAsText());
            }

            if (Picture != null)
            {
                ResourceCache.LoadSpriteIntoImage(Mission.Template.Icon, Picture);
            }

            if (StarGrid != null)
            {
                // Old stars are cleared first so that repeated Refresh calls don't stack star
                // elements.
                StarGrid.gameObject.DestroyChildren();
                for (int i = 0; i < Mission.Template.NumStars; i++)
                {
                    Instantiate(StarElementPrefab, StarGrid, false);
                }
            }

            // Rewards
            if (Mission != null && Mission.Template != null && Mission.Template.Rewards != null)
            {
                foreach (var currency in Mission.Template.Rewards)
                {
                    ResourceSymbol symbol = Instantiate(CurrencySymbol, CurrencyHolder, false) as ResourceSymbol;
                    if (currency != null)
                    {
                        // Adjust the amount depending how much the player has
                        int amount = Mission.Template.RewardsScaleWithLevel ?
                            RewardUtil.GetModifiedCurrencyAmountAtCurrentLevel(currency, Profile) : currency.amount;
                        symbol.Set(currency.type, amount);
                    }
                }

                if (Mission.Template.ChestReward != null)
                {
                    ResourceSymbol symbol = Instantiate(CurrencySymbol, CurrencyHolder, false) as ResourceSymbol;
                    symbol.SetChestHack(Mission.Template.ChestReward);
                }

            }

			if (Rooster != null)
			{
                // The rooster is read from IsNew before IsNew is cleared below. That order makes a
                // new mission flash only on its first display.
                Rooster.enabled = Mission.Entry.IsNew;
			}

			RefreshProgress();

            if (Mission.Entry.IsNew)
            {
                Mission.Entry.IsNew = false;
                App.Instance.Profile.MarkDirty();
            }
		}

        // The slide runs only when both delay and duration are positive. An element given delay 0,
        // such as the first one a Rebuild creates, snaps straight into place. The slide starts
        // 1500 units right of StartAnchorPos.x.
        if (TransitionRoot != null && delay > float.Epsilon && duration > float.Epsilon)
        {
            TransitionRoot.anchoredPosition = new Vector2(StartAnchorPos.x + 1500, StartAnchorPos.y);
            TransitionRoot.DOAnchorPosX(StartAnchorPos.x, duration, false).SetDelay(delay).SetEase(Ease.OutSine);
        }
    }

    public void RefreshProgress()
    {
        if (Tracker != null && Mission != null && Mission.Entry != null)
        {
            Tracker.enabled = !Mission.Entry.Complete;
			Tracker.text = string.Format(Lang.Tran("mission-progress-of-total", "<color=#{0}>{1}</color>/{2}"), StringUtils.GetHexFromColor(TrackerColor), Mission.Template.GetAmountAsText(Mission.Entry.Current - Mission.Entry.Start), Mission.Template.GetAmountAsText());
            if (MissionProgressFiller != null)
            {
                // Example: Start 10, Current 25 and Amount 30 give a fill of 15/30 = 0.5.
                MissionProgressFiller.fillAmount = ((float) (Mission.Entry.Current - Mission.Entry.Start))/Mission.Template.Amount;
            }
        }

        if (Check != null && Mission != null && Mission.Entry != null)
        {
            Check.gameObject.SetActive(Mission.Entry.Complete);
        }
    }

    public void Complete()
    {
        // Completion is only queued outside an active game. It goes through the SequenceRunner, so
        // it runs in turn with other queued sequences.
        if (Profile != null && Profile.Missions != null && Mission != null && !App.Instance.IsGameActive)
        {
            App.Instance.SequenceRunner.QueueAppend(CompleteMissionSequence);
        }
    }

    /// <summary>
    /// count is this slot's position among the empty slots, starting at 0.
    /// </summary>
    public void SetRechargeOffset(int count)
    {
        rechargeCount = count;
        if (RechargeBoosted)
        {
            RechargeBoosted.Setup(rechargeCount);
        }

        if (RechargeNormal)
        {
            RechargeNormal.Setup(rechargeCount);
        }
    }

    protected void Update()
    {
        // Recharge shows only while active missions are below the configured cap. At most one of
        // boosted and normal is on, chosen by the recharge buff. The activeSelf checks avoid
        // calling SetActive every frame.
        bool enabled1 = Profile.Missions.ActiveMissionCount < GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount;
        bool isBoosted = RechargeIsBoosted();
        if (RechargeBoosted != null)
        {
            bool enabled = isBoosted && enabled1;
            if (RechargeBoosted.gameObject.activeSelf != enabled)
            {
                RechargeBoosted.gameObject.SetActive(enabled);
            }
        }
        if (RechargeNormal != null)
        {
            bool enabled = !isBoosted && enabled1;
            if (RechargeNormal.gameObject.activeSelf != enabled)
            {
                RechargeNormal.gameObject.SetActive(enabled);
            }
        }

    }

    private bool RechargeIsBoosted()
    {
        return Profile.Buffs.HasJobRechargeRateBonus();
    }

    public IEnumerator CompleteMissionSequence()
    {
        // The level is read before ResolveMission so that rewards scale with the level the player
        // had when claiming.
        var playerLevelAtRewardTime = Profile.Resources.Level;
        var result = Profile.Missions.ResolveMission(Mission, OpTypes.Real);
        if (result == PlayerMissions.ResolveMissionResult.Success && CompleteSequence != null && Menu != null)
        {
            // Lock down the UI so the player can't hurt themselves during the rewards collection
            Menu.CanvasGroup.interactable = false;

            if (Mission.Template != null && Mission.Template.Rewards != null)
            {
                foreach (var currency in Mission.Template.Rewards)
                {
                    if (currency == null)
                        continue;

                    // Adjust the amount depending how much the player has
                    int amount = Mission.Template.RewardsScaleWithLevel ?
                        RewardUtil.GetModifiedCurrencyAmount(currency, playerLevelAtRewardTime) : currency.amount;
                    
                    Profile.ProcessReward(Menu.RewardEffects, 
                        new RewardEffects.RewardEffectParameters(currency.type, amount, 0, 0, origin: transform as RectTransform));
                }
            }

            // Interaction stays disabled until the sequence stops playing and the list is rebuilt.
            CompleteSequence.OnTriggerSequence();
            while (CompleteSequence != null && CompleteSequence.IsPlaying())
                yield return null;

            if (Menu != null)
            {
                Menu.Rebuild();
            }

            Menu.CanvasGroup.interactable = true;
        }
    }
}
