using System;

// The inspector group for shield effects in LevelSettings. The shields carry their own effects
// (Shield's EffectPlayers), so nothing is read from this group.
[Serializable]
public class ShieldEffects
{
}
