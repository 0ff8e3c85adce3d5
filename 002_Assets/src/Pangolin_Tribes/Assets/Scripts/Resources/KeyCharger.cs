/*
 * Works like the job charger, but for keys, using KeyRechargeSeconds from the global config.
 * Progress is a float anchored at KeyChargeTime. GetKeyChargeProgress projects it to a given time
 * without mutating. AdvanceKeyChargeTime commits the elapsed time, scaled by the multiplier, and
 * logs only when asked. ConsumeOneCharge subtracts one whole charge.
 */
using System;

using UnityEngine;

public class KeyCharger
{
    public DateTime KeyChargeTime { get; private set; }
    public float KeyChargeProgress { get; private set; }

    public KeyCharger()
    {
        Reset();
    }

    public KeyCharger(KeyCharger keyCharger)
    {
        KeyChargeTime = keyCharger.KeyChargeTime;
        KeyChargeProgress = keyCharger.KeyChargeProgress;
    }

    public float GetKeyChargeProgress(DateTime now, float multiplier)
    {
        int keyRechargeSeconds = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;
        // For example, with KeyRechargeSeconds 3600, 1800 seconds elapsed at multiplier 1 adds 0.5
        // to the stored progress.
        return KeyChargeProgress + (float)(now - KeyChargeTime).TotalSeconds * multiplier / keyRechargeSeconds;
    }

    public void Reset()
    {
        KeyChargeTime = ServerTime.Instance.GetCurrentTime();
        KeyChargeProgress = 0;
    }

    public void Set(long keyChargeTsMs, float keyChargeProgress)
    {
        KeyChargeTime = DateUtils.UnixMsToDateTime(keyChargeTsMs);
        KeyChargeProgress = keyChargeProgress;
    }

    public void AdvanceKeyChargeTime(DateTime targetTime, float multiplier, bool log)
    {
        var jobChargeDelta = targetTime - KeyChargeTime;
        // The "before" text is only built when logging, which avoids the string concatenation on
        // silent calls.
        var before = log ? "AdvanceKeyChargeTime was at " + KeyChargeProgress + "@" + KeyChargeTime + " using " + multiplier + "x multipler " : null;
        var keyRechargeSeconds = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;

        // The delta was captured above, so moving the anchor here keeps later advances from
        // recounting this span.
        KeyChargeTime = targetTime;

        var jobChargeProgressDifference = (float)jobChargeDelta.TotalSeconds / keyRechargeSeconds;
        KeyChargeProgress += (jobChargeProgressDifference * multiplier);

        if (log)
        {
            var after = before + " advanced to " + KeyChargeProgress + "@" + KeyChargeTime;
            Logger.InfoCh("res", after);
        }
    }

    public void ConsumeOneCharge()
    {
        // Progress can go negative if this is called with less than one charge stored.
        KeyChargeProgress -= 1;
    }
}
