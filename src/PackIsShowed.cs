/*
 * Reads a pack's shown and purchased flags from PlayerGlobalSettings; every type other than
 * Starter reads the Master flags.
 */
using UnityEngine;

public class PackIsShowed 
{
  internal bool IsShowed(PackType type)
  {
    if (type == PackType.Starter)
      return PlayerGlobalSettings.Instance.IsStarterShowed;
    return PlayerGlobalSettings.Instance.IsMasterShowed;
  }

  internal bool Purchased(PackType type)
  {
    if (type == PackType.Starter)
      return PlayerGlobalSettings.Instance.IsStarterPurchased;
    return PlayerGlobalSettings.Instance.IsMasterPurchased;
  }
}
