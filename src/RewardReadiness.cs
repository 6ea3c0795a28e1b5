/*
 * Decides whether a cooldown has passed by comparing elapsed 100 ns ticks, converted to
 * milliseconds, against a wait given in minutes or hours, and fires the optional callback when it
 * has.
 */
using System;

internal class RewardReadiness
{
	internal enum TimeType
	{
		InMinutes,
		InHours
	}
	internal bool isReady(long TimeToCheck, ulong lastTime, float timeToNext, TimeType timeType, Action OnReadyCallback = null)
	{
		float elapsedMs = ((ulong)TimeToCheck - lastTime) / 10000uL;
		if ((((timeType != TimeType.InHours) ? (timeToNext * 60000f) : (timeToNext * 3600000f)) - elapsedMs) / 1000f < 0f)
		{
			if (OnReadyCallback != null)
			{
				OnReadyCallback();
			}
			return true;
		}
		return false;
	}
}
