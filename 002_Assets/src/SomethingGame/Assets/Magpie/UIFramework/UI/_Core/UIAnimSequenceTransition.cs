/*
 * Drives a transition with two UIAnimSequence components. A fade in or out first skips and hides
 * the opposite sequence if it is playing, then activates the GameObject of the wanted one. Update
 * polls each frame until the current sequence stops playing and then reports the fade finished.
 * FastForward completes it at once.
 */
using DG.Tweening;
using UnityEngine;
using pelvotro.unityui;

public class UIAnimSequenceTransition : SAUITransition
{
	[SerializeField]
	UIAnimSequence FadeInSequence;

	[SerializeField]
	UIAnimSequence FadeOutSequence;

	private void Awake()
	{
		
	}


	protected override void DoFadeIn(bool instantly)
	{
		if(this.FadeOutSequence.IsPlaying())
		{
			this.FadeOutSequence.Skip();
			this.FadeOutSequence.gameObject.SetActive(false);
		}

		this.FadeInSequence.gameObject.SetActive(true);
	}

	protected override void DoFadeOut(bool instantly)
	{
		if(this.FadeInSequence.IsPlaying())
		{
			this.FadeInSequence.Skip();
			this.FadeInSequence.gameObject.SetActive(false);
		}

		this.FadeOutSequence.gameObject.SetActive(true);
	}


	public override void FastForward()
	{
		base.FastForward();

		if(State == SAUITranstionState.FADING_IN)
		{
			if(FadeInSequence != null)
			{
				FadeInSequence.Skip();
			}

			OnFadedIn();
		}
		else if(State == SAUITranstionState.FADING_OUT)
		{
			if(FadeOutSequence != null)
			{
				FadeOutSequence.Skip();
			}

			OnFadedOut();
		}
	}


	private void Update()
	{
		// With a null sequence for the current fade, Update never reports it finished; only
		// FastForward does.
		if(State == SAUITranstionState.FADING_IN && this.FadeInSequence != null && !this.FadeInSequence.IsPlaying())
		{
			this.OnFadedIn();
		}
		else if(State == SAUITranstionState.FADING_OUT && this.FadeOutSequence != null && !this.FadeOutSequence.IsPlaying())
		{
			this.OnFadedOut();
		}
	}
}
