/*
 * Asset holding the ordered achievement list; panels identify an achievement by its index here.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class AchievementListData : ScriptableObject
{
    public List<AchievementInfo> achievements = new List<AchievementInfo>();
}
