using System;

// One achievement's state: which of its up to three tiers are reached and which are claimed.
[Serializable]
public class AchievementInfo
{
    public bool hasTiers;
    public bool t1got;
    public bool t2got;
    public bool t3got;
    public bool t1claimed;
    public bool t2claimed;
    public bool t3claimed;
}
