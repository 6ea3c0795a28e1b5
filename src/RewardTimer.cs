/*
 * Runs a countdown coroutine on the given MonoBehaviour that ticks once per second, writes the
 * remaining time as HH:MM:SS into an optional UI Text, and invokes a callback at the end. The
 * remaining time is the wait, given in minutes or hours, minus the ticks elapsed between the last
 * gift and the server time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardTimer
{
	internal enum TimeType
	{
		InMinutes,
		InHours
	}

	private Coroutine timerRoutine;

	internal void StartTimer(MonoBehaviour behaviour, long serverTime, ulong lastGiftTime, float timeToNext, TimeType timeType, Text TextForTimer, Action OnEnd)
	{
		behaviour.StartCoroutine(Timer(serverTime, lastGiftTime, timeToNext, timeType, TextForTimer, OnEnd));
	}

	private IEnumerator Timer(long serverTime, ulong lastGiftTime, float timeToNext, TimeType timeType, Text TextForTimer, Action OnEnd)
	{
		float elapsedMs = ((ulong)serverTime - lastGiftTime) / 10000uL;
		float waitMs = (timeType != TimeType.InHours) ? (timeToNext * 60000f) : (timeToNext * 3600000f);
		float secondsLeft = (waitMs - elapsedMs) / 1000f;
		int seconds = Mathf.RoundToInt(secondsLeft);
		long serverT = serverTime;
		int i = 0;
		// The loop runs once per whole remaining second. For example, 90.4 seconds left rounds to
		// 90 iterations, and secondsLeft is lowered before each display, so the first text shown
		// is 00:01:29.
		while (i <= seconds - 1)
		{
			serverT += TimeSpan.TicksPerSecond;
			secondsLeft -= 1f;
			if (TextForTimer != null)
			{
				TextForTimer.text = ((int)secondsLeft / 3600).ToString("00") + ":";
				// Minutes come from what is left after whole hours are removed. For example, 3725
				// seconds gives hour 1, a remainder of 125, minute 2 and second 5, which shows as
				// 01:02:05.
				TextForTimer.text += ((int)(secondsLeft - ((int)secondsLeft / 3600 * 3600)) / 60).ToString("00");
				TextForTimer.text += ":";
				TextForTimer.text += ((int)(secondsLeft - ((int)secondsLeft / 3600 * 3600)) % 60).ToString("00");
			}
			yield return new WaitForSeconds(1f);
			i++;
			// OnEnd fires only after the last one-second wait. If the rounded count is zero or
			// negative, the loop never runs and OnEnd is not called.
			if (i >= seconds)
			{
				OnEnd?.Invoke();
			}
		}
	}
}
