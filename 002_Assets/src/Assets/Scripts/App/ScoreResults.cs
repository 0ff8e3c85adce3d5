/*
 * Shows the run's score breakdown. Activate zeroes the labels and shows the league multiplier. It
 * then builds one DOTween sequence that counts distance, then damage, then bonus into their
 * labels, while the total label counts up alongside each of them, and calls Complete when the
 * sequence ends. It also shows either the high-score object or the great-run object and activates
 * the matching effect after 0.65 seconds. A click while the sequence plays completes it at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class ScoreResults : BaseResults
{
    public Text DistanceLabel;
    public Text DamageLabel;
    public Text BonusLabel;
    public Text ScoreLabel;
    public Text MultiplierLabel;
    [SerializeField] private GameObject greatRunObj;
    [SerializeField] private GameObject greatRunVfx;
    [SerializeField] private GameObject highscoreObj;
    [SerializeField] private GameObject highscoreVfx;

    Sequence GameResultsAnimationSequence;

    public override void Activate(bool playOutro = true)
    {
        base.Activate(playOutro);

        ScoreLabel.text = "0";
        DistanceLabel.text = "0";
        DamageLabel.text = "0";
        BonusLabel.text = "0";

        // Without a league room entry, the multiplier label keeps whatever text it already had.
        var leagueRoomEntry = GameConfigHandler.Instance.GetLeagueRoomEntry(GameSession.Player);
        if (leagueRoomEntry != null)
        {
            MultiplierLabel.text = $"{leagueRoomEntry.multiplier:0.0}";
        }

        // Each Join runs alongside the Append before it, and the total continues from where it
        // last stopped. For example, distance 500, damage 200 and total 900 count 0 to 500, 500 to
        // 700, then 700 to 900. The later total counts start 0.6 seconds into their step.
        GameResultsAnimationSequence =
        DOTween.Sequence()
                .Append(
                    DistanceLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.DistanceScore, .85f)
                ).Join(
                   ScoreLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.DistanceScore, .85f)
                ).Append(
                  DamageLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.KillScore, .85f)
                ).Join(
                    ScoreLabel.DoCountScoreExtra(GameSession.ScoreTracking.DistanceScore, GameSession.ScoreTracking.DistanceScore+GameSession.ScoreTracking.KillScore, .85f).SetDelay(.6f)
                ).Append(
                    BonusLabel.DoCountScoreExtra(0, GameSession.ScoreTracking.BonusScore, .85f)
                ).Join(
                ScoreLabel.DoCountScoreExtra(GameSession.ScoreTracking.DistanceScore + GameSession.ScoreTracking.KillScore, GameSession.ScoreTracking.TotalScore, .85f).SetDelay(.6f)
                ).OnComplete(Complete);

        // The comparison uses greater-or-equal, so a score that ties the stored global high score
        // also counts as a high score.
        bool isHighScore = GameSession.ScoreTracking.TotalScore >= GameSession.Player.Stats.Get(pelvotro.pangolin.config.StatType.HighScore, pelvotro.pangolin.config.StatScopeType.Global);
        if (isHighScore)
        {
            GameObjectUtils.SetActiveIfExists(highscoreObj, true);
            GameObjectUtils.SetActiveIfExists(greatRunObj, false);
            this.StartProfiledCoroutine("ScoreResultsVfx", DoVfx(highscoreVfx));
        }
        else
        {
            GameObjectUtils.SetActiveIfExists(highscoreObj, false);
            GameObjectUtils.SetActiveIfExists(greatRunObj, true );
            this.StartProfiledCoroutine("ScoreResultsVfx", DoVfx(greatRunVfx));
        }
    }

    IEnumerator DoVfx(GameObject vfx)
    {
        yield return new WaitForSeconds(.65f);
        GameObjectUtils.SetActiveIfExists(vfx, true);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (GameResultsAnimationSequence != null && GameResultsAnimationSequence.IsPlaying())
            {
                // Completing with callbacks also fires OnComplete, so a click still reaches
                // Complete.
                GameResultsAnimationSequence.Complete(true);
            }
        }
    }
}
