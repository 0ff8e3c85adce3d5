/*
 * Runs the post-run results screen for currency, vault drops and experience. Activate reads the
 * player's current XP and level and queues coroutine steps on a SequenceRunner, which starts only
 * when the intro sequence completes. The queue runs in this order: the currency tally, then the
 * vault appear, drop and disappear steps when the vault has pending additions, then the XP panel
 * when any XP source exists, with one step per beaten rival, the resolved missions and the bonus
 * XP rival, and finally EndSequence. StartXPSequence is shared by the XP steps and advances
 * CurrentXP, CurrentLevel and both level templates. A mouse click sets IsSkipped, which the steps
 * check to finish tweens at once and cut waits short.
 */
using ConfigEntry = pelvotro.pangolin.config.PlayerLevelTemplate;
using ResourceEntry = pelvotro.pangolin.config.Resource;
using pelvotro.pangolin.events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UI.Vault;

/// <summary>
/// IntroSequence, IsActive and Complete are not declared here and are inherited members used by the
/// queue's start and end.
/// </summary>
public class ExperienceResults : BaseResults
{
    [Header("Rival")]
    public UIAnimSequence RivalSequence;
    public Image RivalImage;
    public Text RivalName;

    [Header("Bonus XP")]
    public UIAnimSequence BonusXPSequence;
    public Image BonusXPImage;
    public Text BonusXPAmount;

    [Header("Mission")]
    public UIAnimSequence MissionSequence;
    public Text MissionName;

    [Header("Vault")]
    [SerializeField] private UIAnimSequence vaultAppear;
    [SerializeField] private UIAnimSequence vaultDisappear;
    [SerializeField] private UIAnimSequence vaultHighlight;
    [SerializeField] private VaultDisplay vaultDisplay;
    /// <summary>
    /// Plays the drops as an enumerator created in OnVaultChange. ProcessVaultChanges reads its
    /// HitsProgress each frame: below 1 is treated as filling, and 1 or more as ending. Setting
    /// TimeMultiplier to 10 speeds the drops up on skip.
    /// </summary>
    [SerializeField] private DropMisser vaultDropMisser;
    [SerializeField] private UIAnimSequence vaultFillingSequenceStart;
    [SerializeField] private UIAnimSequence vaultFillingSequenceEnd;
    [SerializeField] private UIAnimSequence vaultFullSequence;

    [Header("XP")]
    public Image ProfilePic;
    public Image XPFillImage;
    public Text XPLevel;
    public Text XPAmount;
    public UIAnimSequence XPSequence;
    public UIAnimSequence XPAppear;
    public UIAnimSequence XPDisappear;
    public RewardEffects RewardEffects;

    [Header("Currency")]
    public Text SoftCurrency1Label;
    public Text PremiumCurrencyLabel;
    public UIAnimSequence SoftCurrencySequence;
    public UIAnimSequence PremiumCurrencySequence;
    [SerializeField] private RewardEffects currencyEffects;

    /// <summary>
    /// Set by a click in Update. Most queued steps reset it at their start, so a click
    /// fast-forwards only the step that is running.
    /// </summary>
    bool IsSkipped = false;
    int CurrentSoftCurrency1 = 0;
    int CurrentPremiumCurrency = 0;

    /// <summary>
    /// These start from the player's stored totals in Activate and are advanced locally by
    /// StartXPSequence as each award plays.
    /// </summary>
    int CurrentXP;
    int CurrentLevel;
    /// <summary>
    /// NextLevelTemplate is null when GetLevel has no entry for the next level. The code treats
    /// that case as having no further progress to show.
    /// </summary>
    ConfigEntry CurrentLevelTemplate;
    ConfigEntry NextLevelTemplate;

    int NextXP
    {
        // With no next level the threshold becomes int.MaxValue, so the within-level branch of
        // StartXPSequence always applies.
        get { return NextLevelTemplate != null ? NextLevelTemplate.XpRequired : int.MaxValue; }
    }
    float CurrentXPProgress
    {
        // Gives the fraction of the current level earned. With the level at 100 XP, the next at
        // 250 and CurrentXP at 160, it gives (160-100)/(250-100) = 0.4. The cast to float happens
        // before the division so that integer division does not truncate the result to 0.
        get { return (float) (CurrentXP - CurrentLevelTemplate.XpRequired) / (NextXP - CurrentLevelTemplate.XpRequired); }
    }

    /// <summary>
    /// Holds the queued steps. They do not run until OnIntroComplete activates the runner on the
    /// app's coroutine runner.
    /// </summary>
    public readonly SequenceRunner SequenceRunner = new SequenceRunner();
    /// <summary>
    /// Holds tweens started while not skipped, so a click in Update can complete them all at once.
    /// The list is cleared after that.
    /// </summary>
    List<Tween> ActiveTweens = new List<Tween>();
    /// <summary>
    /// Holds the drop enumerator set by OnVaultChange, which ProcessVaultChanges steps once per
    /// frame. It is null when no drop is running.
    /// </summary>
    IEnumerator vaultDropperTask;

    public override void Activate(bool playOutro = true)
    {
        base.Activate(playOutro);

        //Init state
        XPSequence.PreloadSequence(false);

        // For some reason shouldPlayForward=true Rewind=false on this sequence plays backwards
        BonusXPSequence.PreloadSequence(true);
        RivalSequence.PreloadSequence(true);
        MissionSequence.PreloadSequence(true);

        vaultHighlight.PreloadSequence(false);
        // The highlight starts paused and rewound. ProcessVaultChanges triggers it only while
        // drops are still filling.
        vaultHighlight.Sequence.Pause().Rewind();

        vaultFullSequence.PreloadSequence(true);

        vaultFillingSequenceStart.PreloadSequence(false);
        vaultFillingSequenceEnd.PreloadSequence(true);

        vaultAppear.PreloadSequence(false);
        vaultDisappear.PreloadSequence(true);

        XPAppear.PreloadSequence(false);
        XPDisappear.PreloadSequence(true);

        SoftCurrencySequence.PreloadSequence(false);
        PremiumCurrencySequence.PreloadSequence(false);

        // The queue must not run before the intro ends. This listener is what starts it.
        IntroSequence.Events.OnSequenceComplete.AddListener(OnIntroComplete);
        // Each vault change arriving while the drop misser is active starts a drop enumerator for
        // ProcessVaultChanges to step.
        GameSession.Player.EventBus.AddListener<VaultChange>(OnVaultChange);

        SoftCurrency1Label.text = PremiumCurrencyLabel.text = "0";

        if (ProfilePic)
        {
            ResourceCache.LoadSpriteIntoImage(GameSession.Player.ProfileImage, ProfilePic);
        }

        CurrentXP = GameSession.Player.Resources.Get(pelvotro.pangolin.config.ResourceType.Xp);
        CurrentLevel = GameSession.Player.Resources.Level;
        CurrentLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel);
        NextLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel + 1);

        // At the last level there is no threshold to measure against, so the bar is shown empty
        // with no text.
        if (NextLevelTemplate != null)
        {
            XPFillImage.fillAmount = CurrentXPProgress;
            // Shows progress within the level. For example, CurrentXP 160 between thresholds 100
            // and 250 shows 60/150.
            XPAmount.text = string.Format("{0}/{1}", CurrentXP - CurrentLevelTemplate.XpRequired, NextXP - CurrentLevelTemplate.XpRequired);
        }
        else
        {
            XPFillImage.fillAmount = 0f;
            XPAmount.text = string.Empty;
        }

        XPLevel.text = string.Format("{0}", CurrentLevel);

        // The currency tally is always the first step.
        SequenceRunner.QueueAppend(StartSequence);

        // Session resources enter the vault queue before the checks below, so HasPendingAdditions
        // already reflects them.
        GameSession.Player.Vault.EnqueueGameSessionResources(GameSession.SessionResources);

        // Enqueue currency items
        if (currencyEffects)
        {
            EnqueueCurrencyAward(pelvotro.pangolin.config.ResourceType.SoftCurrency1);
            EnqueueCurrencyAward(pelvotro.pangolin.config.ResourceType.PremiumCurrency);
        }

        // The pending check is repeated to queue appear, drop and disappear as three separate
        // steps. All three are decided here, before any addition is processed.
        if (GameSession.Player.Vault.HasPendingAdditions())
        {
            vaultDisplay.Setup(GameSession.Player.Vault, VaultDisplayMode.Normal);
            SequenceRunner.QueueAppend(RunUIAnimSequence, vaultAppear);
        }

        // Drop items
        if (GameSession.Player.Vault.HasPendingAdditions())
        {
            SequenceRunner.QueueAppend(ProcessVaultChanges);
        }

        // Clean up vault
        if (GameSession.Player.Vault.HasPendingAdditions())
        {
            // Joined rather than appended, and it uses the disappear sequence's own Delay.
            SequenceRunner.QueueJoin(RunUIAnimSequence, vaultDisappear.Delay, vaultDisappear);
        }

        // The XP panel and its steps are queued only when some XP source exists. Otherwise the
        // queue goes from the vault steps straight to EndSequence.
        bool haveXp = HaveXpSequence();
        if (haveXp)
        {
            Logger.InfoCh("UI", "Enqueuing XP Appear " + XPAppear.GetInstanceID());
            SequenceRunner.QueueAppend(RunUIAnimSequence, XPAppear);

            // One step per beaten rival with positive XP, in the order of RivalsBeaten.
            foreach (var rivalProfile in GameSession.RivalsBeaten)
            {
                if (rivalProfile.XP > 0)
                {
                    SequenceRunner.QueueAppend(RivalBeatenSequence, rivalProfile);
                }
            }

            // Missions are resolved only when this step runs, so their XP plays after the rivals'
            // XP and before the bonus.
            SequenceRunner.QueueAppend(ResolveMissions);

            if (GameSession.XPRival.XP > 0)
            {
                SequenceRunner.QueueAppend(BonusXPGainedSequence, GameSession.XPRival);
            }

            Logger.InfoCh("UI", "Enqueuing XP Disappear " + XPDisappear.GetInstanceID());
            SequenceRunner.QueueAppend(RunUIAnimSequence, XPDisappear);
        }

        // then on xp sequence finish, go out;

        SequenceRunner.QueueAppend(EndSequence);
    }

    /// <summary>
    /// Reports whether any XP step would show: bonus rival XP, any legacy or tutorial mission that
    /// ResolveMissions yields with OpTypes.Fake, or any beaten rival with positive XP. Each foreach
    /// returns on its first item, so it only tests whether the sequence is empty. ResolveMissions
    /// later asks again with OpTypes.Real and the same categories and flags.
    /// </summary>
    private bool HaveXpSequence()
    {
        if (GameSession.XPRival.XP > 0)
        {
            return true;
        }

        foreach (var mission in GameSession.Player.Missions.ResolveMissions(pelvotro.pangolin.config.MissionCategoryType.Legacy, false, OpTypes.Fake))
        {
            return true;
        }

        foreach (var mission in GameSession.Player.Missions.ResolveMissions(pelvotro.pangolin.config.MissionCategoryType.Tutorial, true, OpTypes.Fake))
        {
            return true;
        }

        foreach (var rivalProfile in GameSession.RivalsBeaten)
        {
            if (rivalProfile.XP > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Queues the reward effect for one currency using the amount earned this session. A zero or
    /// negative amount queues nothing.
    /// </summary>
    private void EnqueueCurrencyAward(pelvotro.pangolin.config.ResourceType currencyType)
    {
        var amount = GameSession.SessionResources.Get(currencyType);
        if (amount > 0)
        {

            SequenceRunner.QueueAppend(currencyEffects.AddReward, new pelvotro.pangolin.config.CurrencyReward()
            {
                Currency = new pelvotro.pangolin.config.Resource()
                {
                    type = currencyType,
                    amount = amount
        },
                ScalesWithPlayerLevel = false
            }, GameSession.Player.Resources.Level, /*when effect completes=*/ false, /*trail effect=*/true);
        }
    }

    /// <summary>
    /// Processes pending vault additions one at a time. After each ProcessVaultAddition, the inner
    /// loop runs only if OnVaultChange has set vaultDropperTask. It steps that task once per frame
    /// and drives the highlight, filling and full animations from HitsProgress. When no task was
    /// set, the loop is skipped and the currencies are finished at once.
    /// </summary>
    private IEnumerator ProcessVaultChanges()
    {
        IsSkipped = false;
        // Clears the tenfold speed-up left by a previous skip.
        vaultDropMisser.TimeMultiplier = 1;

        PlayerVault vault = GameSession.Player.Vault;
        vaultDisplay.Setup(vault, VaultDisplayMode.Normal);

        while (vault.HasPendingAdditions())
        {
            vault.ProcessVaultAddition();

            // Do the initial filling animation if there are currency objects to be converted
            if (vaultFillingSequenceStart != null && vaultDropMisser.HitsProcessing > 0)
            {
                vaultFillingSequenceStart.OnTriggerSequence();
            }

            // The previous frame's progress is kept so the end-filling animation triggers only on
            // the frame when HitsProgress first reaches 1.
            float lastHitsProgress = vaultDropMisser.HitsProgress;

            while (vaultDropperTask != null)
            {
                float hitsProgress = vaultDropMisser.HitsProgress;
                Debug.Log("Vault Drop HitsProcess=" + hitsProgress);

                // While filling, the highlight is triggered again whenever it stops, so it keeps
                // playing.
                if (hitsProgress < 1.0f)
                {
                    //Play spinning card during "filling" state
                    if (!vaultHighlight.IsPlaying())
                    {
                        Debug.Log("Starting highlight sequence");
                        vaultHighlight.OnTriggerSequence();
                    }
                }
                else
                {
                    // Goto ending state
                    if (vaultHighlight.IsPlaying())
                    {
                        Debug.Log("Stopping highlight sequence");
                        vaultHighlight.Sequence.Rewind();
                        vaultHighlight.Sequence.Pause();
                        vaultHighlight.Sequence.Complete();
                    }

                    if (vaultFillingSequenceStart != null && vaultFillingSequenceStart.IsPlaying())
                    {
                        vaultFillingSequenceStart.Sequence.Complete();
                    }

                    if (lastHitsProgress < 1.0f && vaultFillingSequenceEnd)
                    {
                        vaultFillingSequenceEnd.OnTriggerSequence();
                    }

                    // The full animation is triggered only when its object is not already active
                    // and enabled, so it is not restarted every frame.
                    if (vault.IsVaultFullOfCollectableCurrencies() && vaultFullSequence && !vaultFullSequence.isActiveAndEnabled)
                    {
                        vaultFullSequence.OnTriggerSequence();
                    }
                }

                // A skip during drops keeps the drop speed at ten times normal. Update also sets
                // this if a task is running at the moment of the click.
                if (IsSkipped && vaultDropMisser)
                {
                    vaultDropMisser.TimeMultiplier = 10.0f;
                }

                // Advances the drop one frame. When the task finishes, it is cleared and the
                // highlight is stopped before leaving the loop.
                if (!vaultDropperTask.MoveNext())
                {
                    vaultDropperTask = null;

                    if (vaultHighlight.IsPlaying())
                    {
                        Debug.Log("Stopping highlight sequence");
                        vaultHighlight.Sequence.Rewind();
                        vaultHighlight.Sequence.Pause();
                        vaultHighlight.Sequence.Complete();
                    }

                    break;
                }

                // The vault display follows the drop progress after each step.
                vaultDisplay.UpdateVaultCurrencies(vaultDropMisser.HitsProgress);
                lastHitsProgress = vaultDropMisser.HitsProgress;

                yield return null;
            }

            // Settles the displayed currencies and any end-filling animation before the next
            // pending addition starts.
            vaultDisplay.FinishVaultCurrencies();

            if (vaultFillingSequenceEnd && vaultFillingSequenceEnd.IsPlaying())
            {
                vaultFillingSequenceEnd.Sequence.Complete();
            }
        }
    }

    /// <summary>
    /// Splits the change into existing and new drops. For example, originalAmountAttemptedToAdd 5
    /// and originalAmountUsed 3 give 3 existing and 2 new. The first MoveNext runs the drop to its
    /// first yield at once, and ProcessVaultChanges steps it from there. The change is ignored when
    /// the drop misser is missing or inactive.
    /// </summary>
    private void OnVaultChange(pelvotro.pangolin.events.VaultChange change)
    {
        if (vaultDropMisser && vaultDropMisser.isActiveAndEnabled)
        {
            int numExistingCurrencies = change.originalAmountUsed;
            int numNewCurrencies = change.originalAmountAttemptedToAdd - change.originalAmountUsed;
            vaultDropperTask = vaultDropMisser.RunDrops(numExistingCurrencies, numNewCurrencies);
            vaultDropperTask.MoveNext();
        }
    }

    /// <summary>
    /// Starts the queued steps once the intro has finished.
    /// </summary>
    void OnIntroComplete()
    {
        SequenceRunner.Activate(App.Instance.CoroutineRunner);
    }

    /// <summary>
    /// Counts the label up from 0 to the session amount and triggers the currency animation when
    /// the tween starts.
    /// </summary>
    public Tween TallySoftCurrency1()
    {
        CurrentSoftCurrency1 = GameSession.SessionResources.Get(pelvotro.pangolin.config.ResourceType.SoftCurrency1);

        return Tally(SoftCurrency1Label, 0, CurrentSoftCurrency1)
            .OnStart(() =>
            {
                SoftCurrencySequence.OnTriggerSequence();
            });
    }

    public Tween TallyPremiumCurrency1()
    {
        CurrentPremiumCurrency = GameSession.SessionResources.Get(pelvotro.pangolin.config.ResourceType.PremiumCurrency);

        return Tally(PremiumCurrencyLabel, 0, CurrentPremiumCurrency)
            .OnStart(() =>
            {
                PremiumCurrencySequence.OnTriggerSequence();
            });
    }

    /// <summary>
    /// Counts the label's text from one value to another over 0.45 seconds. If a skip is already in
    /// effect, the tween completes at once. Otherwise it is tracked so that a later click can
    /// complete it. StartXPSequence passes a format with a fixed denominator to show progress
    /// within the level.
    /// </summary>
    Tween Tally(Text label, int from, int to, string format = "{0:0}")
    {
        var tweener = label.DoCountText(from, to, .45f, format);
        if (IsSkipped)
        {
            tweener.Complete(true);
        }
        else
        {
            ActiveTweens.Add(tweener);
        }
        return tweener;
    }

    /// <summary>
    /// Resets the skip flag and starts both tallies together, then waits 0.6 seconds unless the
    /// step is skipped.
    /// </summary>
    IEnumerator StartSequence()
    {
        IsSkipped = false;
        TallySoftCurrency1();
        TallyPremiumCurrency1();
        yield return StartCoroutine(WaitUnlessSkipped(.6f));
    }

    IEnumerator EndSequence()
    {
        // Shows the final progress on the bar and waits one frame before Complete.
        XPFillImage.fillAmount = CurrentXPProgress;
        yield return null;
        Complete();
    }

    /// <summary>
    /// Waits for the given seconds of frame time and stops early once IsSkipped is true. The flag
    /// is checked before each frame, so a wait that is already skipped returns immediately.
    /// </summary>
    IEnumerator WaitUnlessSkipped(float duration)
    {
        float timer = 0;
        while (timer < duration)
        {
            if (IsSkipped)
            {
                yield break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Shows the bonus rival's portrait and XP, then plays that XP on the bar. The XP is waited on
    /// unless skipped, and a skip also skips the bonus panel's animation at the end.
    /// </summary>
    IEnumerator BonusXPGainedSequence(GameSessionModel.RivalBeaten rivalProfile)
    {
        IsSkipped = false;
        ResourceCache.LoadSpriteIntoImage(rivalProfile.EntryModel.PortraitSprite, BonusXPImage);
        BonusXPAmount.text = rivalProfile.XP.ToString();
        BonusXPSequence.OnTriggerSequence();

        if (!IsSkipped)
        {
            yield return StartCoroutine(StartXPSequence(rivalProfile.XP));
        }
        else
        {
            StartCoroutine(StartXPSequence(rivalProfile.XP));
        }

        if (!IsSkipped)
        {
            yield return StartCoroutine(WaitUnlessSkipped(.6f));
        }

        if (IsSkipped)
        {
            BonusXPSequence.Skip();
        }
    }

    /// <summary>
    /// Plays a UI animation and waits until it stops. A null sequence returns at once. On skip, the
    /// animation jumps to 99 percent of its duration and the wait ends.
    /// </summary>
    IEnumerator RunUIAnimSequence(UIAnimSequence uiAnimSequence)
    {
        if (uiAnimSequence)
        {
            yield return null;
            uiAnimSequence.OnTriggerSequence();
            yield return null;
            while (uiAnimSequence.IsPlaying())
            {
                if (IsSkipped)
                {
                    uiAnimSequence.SetPosition(0.99f * uiAnimSequence.Sequence.Duration());
                    yield break;
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// Shows the rival's portrait and leaderboard name, then plays the rival's XP on the bar. It
    /// waits 0.6 seconds unless skipped, and a skip skips the rival panel's animation.
    /// </summary>
    IEnumerator RivalBeatenSequence(GameSessionModel.RivalBeaten rivalProfile)
    {
        IsSkipped = false;
        ResourceCache.LoadSpriteIntoImage(rivalProfile.EntryModel.PortraitSprite, RivalImage);
        RivalName.text = pelvotro.pangolin.Util.LeaderboardUtil.GetName(rivalProfile.EntryModel);
        RivalSequence.OnTriggerSequence();

        if (!IsSkipped)
        {
            yield return StartCoroutine(StartXPSequence(rivalProfile.XP));
        }
        else
        {
            StartCoroutine(StartXPSequence(rivalProfile.XP));
        }

        if (!IsSkipped)
        {
            yield return StartCoroutine(WaitUnlessSkipped(.6f));
        }

        if (IsSkipped)
        {
            RivalSequence.Skip();
        }
    }

    /// <summary>
    /// Plays one completion step per mission returned, legacy missions first and then tutorial
    /// missions, and waits for each in turn.
    /// </summary>
    IEnumerator ResolveMissions()
    {
        //Show legacy missions as they have the same mission chart uiSequence
        foreach (var mission in GameSession.Player.Missions.ResolveMissions(pelvotro.pangolin.config.MissionCategoryType.Legacy, false, OpTypes.Real))
        {
            yield return MissionCompleteSequence(mission);
        }

        // Show new missions
        foreach (var mission in GameSession.Player.Missions.ResolveMissions(pelvotro.pangolin.config.MissionCategoryType.Tutorial, true, OpTypes.Real))
        {
            yield return MissionCompleteSequence(mission);
        }
    }

    /// <summary>
    /// Shows the translated mission name. XP plays only for the Xp reward that ArrayUtils.Find
    /// returns, and only when its amount is positive. A mission without one shows just the name and
    /// the wait.
    /// </summary>
    IEnumerator MissionCompleteSequence(PlayerMissions.MissionEntry missionEntry)
    {
        IsSkipped = false;
        MissionName.text = Lang.Tran(missionEntry.Template.Name);
        MissionSequence.OnTriggerSequence();

        var xpReward = ArrayUtils.Find(missionEntry.Template.Rewards, s => s.type == pelvotro.pangolin.config.ResourceType.Xp);

        if (xpReward != null && xpReward.amount > 0)
        {
            if (!IsSkipped)
            {
                yield return StartCoroutine(StartXPSequence((int)xpReward.amount));
            }
            else
            {
                StartCoroutine(StartXPSequence((int)xpReward.amount));
            }
        }

        if (!IsSkipped)
        {
            yield return StartCoroutine(WaitUnlessSkipped(.6f));
        }

        if (IsSkipped)
        {
            MissionSequence.Skip();
        }
    }

    /// <summary>
    /// Animates an award onto the bar and rolls over as many levels as it covers. For example, with
    /// CurrentXP 200, thresholds 100, 250 and 400, and an award of 100, the first pass fills to 250
    /// and levels up with 50 left. The second pass then moves from 250 to 300, shown as 50/150.
    /// Unless skipped, it first waits 1.5 seconds and starts the reward effect.
    /// </summary>
    IEnumerator StartXPSequence(int amount)
    {
        if (!IsSkipped)
        {
            yield return StartCoroutine(WaitUnlessSkipped(1.5f));
            App.Instance.Profile.ProcessReward(this.RewardEffects, new RewardEffects.RewardEffectParameters(
                pelvotro.pangolin.config.ResourceType.Xp,
                amount,
                0,
                0f,
                0.65f,
                null,
                null,
                true));
        }

        // If the last level is reached mid-loop, NextXP becomes int.MaxValue and the rest of the
        // award is added in one pass.
        if (NextLevelTemplate != null)
        {
            while (amount > 0)
            {
                XPSequence.OnTriggerSequence();
                if (IsSkipped)
                {
                    XPSequence.Skip();
                }

                // The award fits in the current level, so it is used up at once and the bar tweens
                // to the new fraction.
                if (CurrentXP + amount < NextXP)
                {
                    var was = CurrentXP;
                    CurrentXP += amount;
                    amount = 0;
                    Tally(XPAmount, was - CurrentLevelTemplate.XpRequired, CurrentXP - CurrentLevelTemplate.XpRequired, "{0:0}/" + (NextXP - CurrentLevelTemplate.XpRequired));
                    var tweener = XPFillImage.DOFillAmount(CurrentXPProgress, .4f);

                    if (IsSkipped)
                    {
                        tweener.Complete(true);
                        RewardEffects.StopAllActiveEffects();
                    }
                    else
                    {
                        ActiveTweens.Add(tweener);
                    }
                }
                else
                {
                    // The award reaches the threshold. Only the part needed to level up is spent,
                    // the level and both templates advance, and the loop continues with the
                    // remainder.
                    int toLevel = NextXP - CurrentXP;
                    CurrentXP += toLevel;
                    CurrentLevel++;

                    CurrentLevelTemplate = NextLevelTemplate;
                    NextLevelTemplate = GameSession.Player.Resources.GetLevel(CurrentLevel + 1);

                    amount -= toLevel;

                    // Fills the bar to full. On completion, it resets the bar to empty and shows
                    // the new level as 0 out of the next span, reading the fields as they are when
                    // the callback runs.
                    var fillTween = XPFillImage
                        .DOFillAmount(1, .4f)
                        .OnComplete(() =>
                        {
                            XPFillImage.fillAmount = 0;
                            XPLevel.text = string.Format("{0}", CurrentLevel);
                            XPAmount.text = string.Format("{0}/{1}", 0, NextXP - CurrentLevelTemplate.XpRequired);
                        });

                    if (IsSkipped)
                    {
                        fillTween.Complete(true);
                    }
                    else
                    {
                        ActiveTweens.Add(fillTween);
                    }

                    if (!IsSkipped)
                    {
                        yield return StartCoroutine(WaitUnlessSkipped(.4f));
                    }

                    if (IsSkipped)
                    {
                        RewardEffects.StopAllActiveEffects();
                    }
                }
            }
        }
    }

    /// <summary>
    /// A click while the screen is active and not yet skipped sets IsSkipped, speeds up a running
    /// drop tenfold and completes every tracked tween. Later clicks are ignored until a step resets
    /// IsSkipped.
    /// </summary>
    void Update()
    {
        if (IsActive && !IsSkipped)
        {
            if (Input.GetMouseButtonDown(0))
            {
                IsSkipped = true;

                if (vaultDropperTask != null)
                {
                    vaultDropMisser.TimeMultiplier = 10.0f;
                }

                for (var i = 0; i < ActiveTweens.Count; i++)
                {
                    ActiveTweens[i]?.Complete(true);
                }

                ActiveTweens.Clear();
            }
        }
    }
}
