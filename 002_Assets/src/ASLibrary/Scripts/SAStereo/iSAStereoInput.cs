/*
 * Contract for one stereo input source. It covers coroutine setup against an SAStereo,
 * prepare/activate/deactivate steps, per-frame ticks, button and app-pause callbacks, and an event
 * that carries a bool playback state.
 */
using System;
using System.Collections;

namespace SAStereoNS
{
	public interface iSAStereoInput
	{
		IEnumerator Setup(SAStereo stereo);
		bool IsAvailable();
		bool IsPlaying();
		string InputNameId();
		void Prepare();
		void Activate();
		void PrepareToDeactivate();
		void Deactivate();
		void PlayPauseButtonPressed();
		void SkipBackButtonPressed();
		void SkipNextButtonPressed();
		void Tick(float deltaTime);
		void DisplayButtonPressed();
		void ApplicationPaused();
		void ApplicationResumed();
		bool RemoveAfterChange();
		bool SupportsControls();

		event Action<bool> OnPlaybackStateChanged;
	}
}
