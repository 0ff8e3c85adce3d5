/*
 * Asks the player whether they enjoy the game and routes the answer. On iPhone, a yes first tries
 * the native rating prompt and falls back to RateGameDialog in positive mode when the prompt
 * returns 0. A no opens that dialog in negative mode.
 */
using pelvotro.pangolin.config;
using pelvotro.unityui;
using UnityEngine;
using pelvotro.pangolin.ui;

public class RateGameTutorialPhase : TutorialPhaseDialog
{
    public UnityEngine.UI.Text Bubble;

    public override void Init(OnboardingFlowTemplate flow, TutorialPhaseTemplate phase, bool save)
    {
        // When the instant-rating flag is on and the app runs on iPhone, a nonzero result from the
        // native prompt closes this phase before the question is shown.
        if (FeatureFlags.RateGameInstant && Application.platform == RuntimePlatform.IPhonePlayer && RateGameDialog.TorviNex_TryRateGameDialog() != 0)
        {
            Close();
            return;
        }
        base.Init(flow, phase, save);

        Bubble.text = Lang.Tran("rate-game-1", "PlayerName", App.Instance.Profile.Name, "Hey [PlayerName], are you enjoying playing Fastlane?");
    }
    public void OnYes()
    {
        Close();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (RateGameDialog.TorviNex_TryRateGameDialog() == 0)
                DoRateGameDialog(true);
        }
        else
        {
            DoRateGameDialog(true);
        }
    }

    public void OnNo()
    {
        Close();
        DoRateGameDialog(false);
    }

    private void DoRateGameDialog(bool isGoodCandidateToRate)
    {
        RateGameDialog rateGameDialog = RootUI.AddDialogPrefab<RateGameDialog>(Resources.Load<RateGameDialog>("UIPrefabs/RateGameDialog"));
        rateGameDialog.Activate(isGoodCandidateToRate);
    }
}
