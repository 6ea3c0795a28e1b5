/*
 * Returns the stored first-show time of the Starter or Master pack, and for any other type the
 * time from TimeManager.NtpTime.
 */
using System;
using UnityEngine;

public class PackGetTime : PackIsShowed
{
  internal DateTime GetPackStarterTime(PackType type)
  {
    switch (type)
    {
      case (PackType.Starter):
        return PlayerGlobalSettings.Instance.starterPackStart;
      case (PackType.Master):
        return PlayerGlobalSettings.Instance.masterPackStart;
      default:
        return Server.Time.TimeManager.NtpTime();
    }
  }
}
