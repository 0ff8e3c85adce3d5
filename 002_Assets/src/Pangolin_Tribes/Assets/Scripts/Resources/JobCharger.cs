/*
 * Tracks job charges as a float progress, where each whole unit is one charge, anchored at a
 * timestamp. Progress grows by multiplier per JobRechargeSeconds of elapsed time.
 * GetJobChargeProgress projects the value without changing state. AdvanceJobChargeTime folds
 * elapsed time into the stored value and moves the anchor. ConsumeOneCharge spends one unit.
 */
using System;

using UnityEngine;

public class JobCharger
{
	public DateTime JobChargeTime { get; private set; }
	public float JobChargeProgress { get; private set; }

	public JobCharger()
	{
		Reset();
	}

	public JobCharger(JobCharger jobCharger)
	{
		JobChargeTime = jobCharger.JobChargeTime;
		JobChargeProgress = jobCharger.JobChargeProgress;
	}

	public float GetJobChargeProgress(DateTime now, float multiplier)
	{
		int jobRechargeSeconds = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;
		// For example, with JobRechargeSeconds 600, 300 seconds elapsed at multiplier 2 adds
		// 300*2/600 = 1.0.
		return JobChargeProgress + (float)(now - JobChargeTime).TotalSeconds * multiplier / jobRechargeSeconds;
	}

	public void Reset()
	{
		JobChargeTime = ServerTime.Instance.GetCurrentTime();
		JobChargeProgress = 0;
	}

	public void Set(long jobChargeTsMs, float jobChargeProgress)
	{
		JobChargeTime = DateUtils.UnixMsToDateTime(jobChargeTsMs);
		JobChargeProgress = jobChargeProgress;
	}

	public void AdvanceJobChargeTime(DateTime targetTime, float multiplier)
	{
		var jobChargeDelta = targetTime - JobChargeTime;
		var before = "AdvanceJobChargeTime was at " + JobChargeProgress + "@" + JobChargeTime + " using " + multiplier + "x multipler " ;
		var jobRechargeSeconds = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;

		// The anchor moves only after the delta is taken, so the same interval is never counted on
		// a later call; a target before the anchor gives a negative delta and lowers progress.
		JobChargeTime = targetTime;

		var jobChargeProgressDifference = (float)jobChargeDelta.TotalSeconds / jobRechargeSeconds;
		JobChargeProgress += (jobChargeProgressDifference * multiplier);
		var after = before + " advanced to " + JobChargeProgress + "@" + JobChargeTime;
		Logger.InfoCh("res", after);
	}

	public void ConsumeOneCharge()
	{
		JobChargeProgress -= 1;
	}
}
