/*
 * Writes a pack's first-show time to PlayerGlobalSettings and checks whether its offer window is
 * still open.
 */
using Server.Time;
using System;

public class PackSaveAsset : PackGetTime
{
  TimeManager timeManager = new TimeManager();

  internal void SavePackTime(PackType type)
  {
    // The start is written only on the first show, as UTC, and saved at once; later calls change
    // nothing.
    if (type == PackType.Starter && (!PlayerGlobalSettings.Instance.IsStarterShowed))
      SaveStarter(DateTime.UtcNow);

    else if (type == PackType.Master && (!PlayerGlobalSettings.Instance.IsMasterShowed))
      SaveMaster(DateTime.UtcNow);
  }

  void SaveStarter(DateTime dateTime)
  {
    PlayerGlobalSettings.Instance.starterPackStart = dateTime;
    PlayerGlobalSettings.Instance.IsStarterShowed = true;
    PlayerGlobalSettings.Instance.SaveToDefaultPath();
  }

  void SaveMaster(DateTime dateTime)
  {
    PlayerGlobalSettings.Instance.masterPackStart = dateTime;
    PlayerGlobalSettings.Instance.IsMasterShowed = true;
    PlayerGlobalSettings.Instance.SaveToDefaultPath();
  }

  internal bool IsHaveTime(PackType type, float timeWorking)
  {
    DateTime startTime = GetPackStarterTime(type);
    DateTime endTime = startTime.AddHours(timeWorking);
    // Open until start plus timeWorking hours. Started 10:00 UTC with 24, it stays true until
    // 10:00 UTC the next day.
    if (endTime.Ticks < DateTime.UtcNow.Ticks)
      return false;
    return true;
  }
}
