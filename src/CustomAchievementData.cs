/*
 * Serializable record of played levels, played level settings and login reward time, which starts
 * at DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CustomAchievementData
{
    public List<int> levelsPlayed = new List<int>();
    public List<LevelSetting> settingsPlayed = new List<LevelSetting>();
    public DateTime loginRewardTime = DateTime.MinValue;
}
