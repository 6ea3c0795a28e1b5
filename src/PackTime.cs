/*
 * Counts down a pack offer's remaining time on timerText once a second and calls back when it is
 * over. OnPackShow must run first to set the waiting flag and the two timestamps Timer reads.
 * Abort stops the countdown without calling back.
 */
using Server.Time;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PackTime : MonoBehaviour
{
  [SerializeField] PackTimeAsset asset;
  [SerializeField] Text timerText;
  
  long currentTime;
  long startTime;

  internal bool isWaiting;

  internal void OnPackShow(DateTime startPackTime, Action timerEndCallback)
  {
    isWaiting = true;
    currentTime = DateTime.UtcNow.Ticks;
    startTime = startPackTime.Ticks;
    StartCoroutine(Timer(timerEndCallback));
  }

  
  internal PackTimeAsset GetTimeAsset()
  {
    return asset;
  }

  IEnumerator Timer(Action timerEndCallback)
  {
    // Elapsed milliseconds since the start, at 10,000 ticks each. With a 24-hour lifetime and one
    // hour passed, secondsLeft is 82,800, first shown as 22:59:59.
    ulong diff = ((ulong)currentTime - (ulong)startTime) / TimeSpan.TicksPerMillisecond;
    float secondsLeft = (asset.GetLifeTime() * 60f * 60f * 1000f - diff) / 1000f;
    int seconds = Mathf.RoundToInt(secondsLeft);
    // An expired offer calls back at once; seconds is then not positive, so the loop never runs.
    if (secondsLeft <= 0) timerEndCallback();
    for (int i = 0; i < seconds;)
    {
      secondsLeft -= 1;
      timerText.text = ((int)secondsLeft / 3600).ToString("00") + ":" + ((int)(secondsLeft - (int)secondsLeft / 3600 * 3600) / 60).ToString("00") + ":" + ((int)(secondsLeft - (int)secondsLeft / 3600 * 3600) % 60).ToString("00");

      yield return new WaitForSeconds(1);
      if (++i >= seconds)
      {
        isWaiting = false;
        timerEndCallback();
      }
    }
  }

  internal virtual void Abort()
  {
    StopAllCoroutines();
  }
}
