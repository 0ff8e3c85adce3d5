/*
 * Lists the phases a transition passes through while fading in and out.
 */
using UnityEngine;

namespace pelvotro.unityui
{
	/// <summary>
	/// Transition State.
	/// </summary>
	public enum SAUITranstionState {
		FadingIn,
		FadedIn,
		FadingOut,
		FadedOut,
		FADING_IN = FadingIn,
		FADING_OUT = FadingOut,
	}
}
