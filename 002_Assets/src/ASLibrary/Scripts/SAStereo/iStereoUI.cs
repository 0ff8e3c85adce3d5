/*
 * Stereo display contract that receives input name ids, display updates, the current input,
 * control enabling and the playing state.
 */
using System.Collections.Generic;

namespace SAStereoNS
{
	public interface iStereoUI
	{
		void SetInputs(List<string> inputNameIds);
		void UpdateDisplay(SAStereoDisplayUpdateEventBase updateEvent);
		void SetControls(bool enableControls);
		void SetCurrentInput(iSAStereoInput input);
		void UpdatePlayingState(bool isPlaying);
	}
}
