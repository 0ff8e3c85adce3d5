/*
 * Runs the end-of-stage screen when a holiday config is present. On activation it swaps sounds and
 * starts its animation. It moves the session from StageComplete to Finished after Duration seconds
 * have passed following the animation, or on a click once the animation has stopped.
 */
using UnityEngine;

public class HolidayOverHUD : BaseHUD
{
	public UIAnimSequence Sequence;
	private float Timer;

	public float Duration = 2.5f;

	public override bool IsRequiredState(GameSessionModel.GameState state)
	{
		return state == GameSessionModel.GameState.StageComplete && GameSession.Settings != null && GameSession.Settings.HolidayConfig != null;
	}

	public override void OnActivated()
	{
		App.Instance.Sound.Stop("car_loop_01");
		App.Instance.Sound.Play("player_death");
		Sequence.OnTriggerSequence();
	}

	protected override void Update()
	{
		base.Update();
		if (!Sequence.IsPlaying() && Timer < Duration)
		{
			Timer += Time.deltaTime;
		}
		else if (Timer >= Duration)
		{
			NextState();
		}
		if (!Sequence.IsPlaying() && Input.GetMouseButtonDown(0))
		{
			NextState();
		}
	}

	private void NextState()
	{
		// The state check means later calls, in the frames after the session has moved on, change
		// nothing.
		if (GameSession.State == GameSessionModel.GameState.StageComplete)
		{
			GameSession.SetState(GameSessionModel.GameState.Finished);
		}
	}
}
