/*
 * Extension methods that count a UI Text from one long value to another with DOTween, using an
 * InQuad ease and rewriting the text on every update. DoCountScore and DoCountScoreExtra format
 * the value through ScoreTracker. DoCountScore can also drive an Image fill, and DoCountScoreExtra
 * triggers a "Tally" sequence when its tween starts.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//-------------------------------------------------------------------
public static class TweenExtensions
{
	//-------------------------------------------------------------------
	public static Tweener DoCountText( this Text text, long start, long target, float duration, string format = "{0}")
	{
		// The captured local acts as both the tween's getter and its setter target, holding the
		// value between updates.
		var current = start;
		var tween = DOTween.To(() => current, a =>
		{
			current = a;
			text.text = String.Format(format, a);
		}, target, duration).SetEase(Ease.InQuad);
		return tween;
	}

	//-------------------------------------------------------------------
	public static Tweener DoCountScore(this Text text, long start, long target, float duration, string format = "{0}", bool commas = false, Image fillImage = null, long fillCap = -1)
	{
		var current = start;
		var tween = DOTween.To(() => current, a =>
		{
			current = a;
			text.text = String.Format(format, ScoreTracker.GetCommaShortenedScore(current, commas));
			if (fillImage)
			{
				// With fillCap 1000 and a at 250 the fill is 0.25, and values above the cap clamp
				// to 1; a fillCap of -1 keeps the fill at 0.
				fillImage.fillAmount = fillCap != -1 ? Mathf.Clamp01((float)a / (float)fillCap) : 0;
			}
		}, target, duration).SetEase(Ease.InQuad);
		return tween;
	}

    //-------------------------------------------------------------------
    public static Tweener DoCountScoreExtra(this Text text, long start, long target, float duration, string format = "{0}", bool commas = false)
    {
        long current = start;
        Tweener tween = DOTween.To(() => current, delegate (long a)
        {
            current = a;
            text.text = string.Format(format, ScoreTracker.GetCommaShortenedScore(current, commas));
        }, target, duration).SetEase(Ease.InQuad).OnStart(delegate
        {
            UIAnimSequence.OnTriggerSequence(text.gameObject, "Tally");
        });
        return tween;
    }
}
