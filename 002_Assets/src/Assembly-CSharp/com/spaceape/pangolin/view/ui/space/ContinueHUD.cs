/*
 * Offers a paid continue while the session is in the Continue state, under a countdown.
 * OnActivated wires the button and cost and restarts the shared Timer. It then fills either the
 * boss layout or the player/rival layout from the session's RivalTracker, with prompt text chosen
 * from three cases. Update shows the remaining whole seconds and moves the session to Finished
 * when the timer runs out. Clicking continue either calls ContinueRace directly or, when the
 * player can't afford it, pauses the timer while a purchase prompt is open.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContinueHUD : BaseHUD
{
    /// <summary>
    /// Seconds; used both to start the timer and to turn its completion fraction back into
    /// displayed seconds.
    /// </summary>
    public const float kContinueCountdown = 5;

    public LeaderboardPlayer Player;
    public LeaderboardPlayer Rival;
    public LeaderboardPlayer Boss;
    public ButtonSymbol ButtonSymbol;
    public ResourceSymbol ResourceSymbol;
    public Text Countdown;
    public Text TempterLabel;
    public Text BossTempterLabel;
    public GameObject RegularRoot;
    public GameObject BossRoot;

    [SerializeField]
    private UIAnimSequence activatedAnim;

    /// <summary>
    /// Shared by OnActivated, Update, the purchase prompt callbacks and the skip handler, which
    /// pause, resume or read it.
    /// </summary>
    Timer Timer = new Timer();

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Continue;
    }

    public override void OnActivated()
    {
        RivalTracker rivalTracking = GameSession.RivalTracking;

        ButtonSymbol.SetOnClick(OnContinueClicked);

        Resource continueCost = GameSession.GetCurrentContinueCost();
        ResourceSymbol.Set(continueCost.type, continueCost.amount);

        Timer.Start(kContinueCountdown);

        LeagueRoomEntryModel currentRival = rivalTracking.CurrentRival;

        // The player is their own rival and behind gives the personal-best text. The player is
        // behind a different rival gives text with that rival's name in an orange size-70 tag. The
        // player not behind gives the extend-lead text.
        string tempterText = rivalTracking.PlayerLeagueEntry == rivalTracking.CurrentRival && rivalTracking.PlayerScore < rivalTracking.RivalScore ? Lang.Tran("continue-tempt-personalbest", "Rep needed to beat your personal best:") : 
            rivalTracking.PlayerScore < rivalTracking.RivalScore ? 
            Lang.Tran("continue-tempt-rival2", "NextPlayer", 
            string.Format("<size=70><color=#fa9c00>{0}</color></size>", rivalTracking.CurrentRival.Name), "Rep needed to defeat [NextPlayer]:") 
            : Lang.Tran("continue-tempt-extendlead", "Top score holder, extend your lead!");

        // A rival whose Clide is "BOSS" gets the boss layout; exactly one of the two roots is left
        // active.
        if (currentRival.Clide == "BOSS")
        {
            RegularRoot.gameObject.SetActive(false);
            BossRoot.gameObject.SetActive(true);

            Boss.Set(rivalTracking.CurrentRival, rivalTracking.RivalScore - rivalTracking.PlayerScore, true, true, true);
            BossTempterLabel.text = tempterText; 

        }
        else
        {
            RegularRoot.gameObject.SetActive(true);
            BossRoot.gameObject.SetActive(false);

            // Exactly one pop object is shown: the player's when the player is the current rival,
            // otherwise the rival's.
            Player.Popper.gameObject.SetActive(rivalTracking.PlayerLeagueEntry == rivalTracking.CurrentRival);
            // If the rival is ahead, this is the gap; otherwise it is the player's own score.
            // Rival 1200 and player 1000 gives 200; rival 900 and player 1000 gives a gap of -100,
            // so 1000 is shown.
            long priorScoreBetween = rivalTracking.RivalScore - rivalTracking.PlayerScore > 0 ? rivalTracking.RivalScore - rivalTracking.PlayerScore : rivalTracking.PlayerScore;
            Player.Set(rivalTracking.PlayerLeagueEntry, priorScoreBetween, true, true, true);

            Rival.Popper.gameObject.SetActive(rivalTracking.PlayerLeagueEntry != rivalTracking.CurrentRival);
            Rival.Set(rivalTracking.CurrentRival, rivalTracking.RivalScore - rivalTracking.PlayerScore, true, true, true);
            TempterLabel.text = tempterText;

        }

        if (activatedAnim)
            activatedAnim.OnTriggerSequence();
    }

    protected override void Update()
    {
        base.Update();

        if (Timer.Finished)
        {
            GameSession.SetState(GameSessionModel.GameState.Finished);
        }
        else
        {
            // Completion 0.3 gives (1 - 0.3) * 5 = 3.5, which rounds up to 4, so the display
            // counts 5 down to 1.
            Countdown.text = Mathf.CeilToInt(((1f - Timer.GetCompletionPercentage()) * kContinueCountdown)).ToString();
        }
    }

    public void OnContinueClicked()
    {
        Resource cost = GameSession.GetCurrentContinueCost();
        // If the cost can't be afforded and no purchase can be prompted, the click does nothing
        // and the countdown keeps running.
        if (!App.Instance.Profile.Resources.CanAfford(cost))
        {
            if (InsufficentFundsDialog.CanPromptPurchase(cost))
            {
                // Pausing stops Update from finishing the session while the prompt is open. The
                // first callback continues the race; the second resumes the countdown.
                Timer.Pause();
                InsufficentFundsDialog.DoPromptPurchase(cost, delegate ()
                {
                    GameSession.ContinueRace(OpTypes.Real);
                }, delegate ()
                {
                    Timer.Resume();
                });            
            }
        }
        else
        {
            GameSession.ContinueRace(OpTypes.Real);
        }
    }

    public void OnSkipContinueClicked()
    {
        // Skip taps are ignored during the first tenth of the countdown, which is half a second of
        // the five.
        if (Timer.GetCompletionPercentage() > 0.1f)
        {
            GameSession.SetState(GameSessionModel.GameState.Finished);
        }
    }
}
