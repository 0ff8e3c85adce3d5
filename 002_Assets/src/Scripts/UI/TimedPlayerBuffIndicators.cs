/*
 * Polls the profile's buffs every frame and shows or hides three indicators: a timed boost with a
 * countdown, and two race-limited boosts with a remaining race count. A shine is shown while any
 * of these indicators is visible. Each indicator is optional: a missing object skips its whole
 * block, and a missing text skips only its label.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimedPlayerBuffIndicators : MonoBehaviour {

	[SerializeField]
	private GameObject TimedBoostObject;
	[SerializeField]
	private Text TimedBoostText;
	[SerializeField]
	private GameObject RaceLimitedBoostObject;
	[SerializeField]
	private Text RaceLimitedBoostText;
	[SerializeField]
	private GameObject RaceLimitedXpBoostObject;
	[SerializeField]
	private Text RaceLimitedXpBoostText;
    [SerializeField]
    private GameObject PlayerBuffShine;

    void Update()
    {
        if (TimedBoostObject != null)
        {
            TimeSpan timeLeft = App.Instance.Profile.Buffs.GetRemainingTime(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            // Shown only when time remains, the configured tag is not null and the buff is active;
            // for example, a buff with 90 seconds left that is not active stays hidden.
            bool timedBoostActive = timeLeft.Ticks > 0 && GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag != null &&
                                    App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            // If there's time left on it but it isn't active, activate it.
            // If there's no time left and it is active, disable it.
            if (TimedBoostObject.activeSelf != timedBoostActive)
            {
                // SetActive is called only when the state changes, not on every frame.
                TimedBoostObject.SetActive(timedBoostActive);
            }

            if (TimedBoostObject.activeSelf && TimedBoostText != null)
            {
                // The label is rewritten every frame while it is visible, so the countdown updates
                // live.
                TimedBoostText.text = DateUtils.CreateFriendlyTimeSpanString(timeLeft, string.Empty, false);
            }
        }

        if (RaceLimitedBoostObject != null)
        {
            int racesLeft = App.Instance.Profile.Buffs.GetRemainingRaceAmount(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            // Shown while at least one race remains and the buff is active; for example, racesLeft
            // 3 shows "3", and 0 hides the indicator.
            bool raceLimitedBoostActive = racesLeft > 0 && GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag != null &&
                                          App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.TimedBoostBuffTag);

            // If there's time left on it but it isn't active, activate it.
            // If there's no time left and it is active, disable it.
            if (RaceLimitedBoostObject.activeSelf != raceLimitedBoostActive)
            {
                RaceLimitedBoostObject.SetActive(raceLimitedBoostActive);
            }

            if (RaceLimitedBoostObject.activeSelf && RaceLimitedBoostText != null)
            {
                RaceLimitedBoostText.text = racesLeft.ToString();
            }
        }
        if (RaceLimitedXpBoostObject != null)
        {
            int racesLeft = App.Instance.Profile.Buffs.GetRemainingRaceAmount(GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag);

            bool raceLimitedXpBoostActive = racesLeft > 0 && GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag != null &&
                                            App.Instance.Profile.Buffs.HasActiveBuff(GameConfigHandler.Instance.GlobalConfig.RaceLimitedXpBuffTag);

            if (RaceLimitedXpBoostObject.activeSelf != raceLimitedXpBoostActive)
            {
                RaceLimitedXpBoostObject.SetActive(raceLimitedXpBoostActive);
            }

            if (RaceLimitedXpBoostObject.activeSelf && RaceLimitedXpBoostText != null)
            {
                RaceLimitedXpBoostText.text = racesLeft.ToString();
            }
        }
        if (PlayerBuffShine != null)
        {
            // && binds more tightly than ||, so each object is null-checked before its activeSelf
            // is read; these values already reflect the updates made earlier in this frame.
            bool activeSelf = TimedBoostObject != null && TimedBoostObject.activeSelf ||
                              RaceLimitedBoostObject != null && RaceLimitedBoostObject.activeSelf ||
                              RaceLimitedXpBoostObject != null && RaceLimitedXpBoostObject.activeSelf;

            PlayerBuffShine.SetActive(activeSelf);
        }
	}
}
