/// <summary>
/// Three damage source kinds: Gun, Turret and Traps.
/// </summary>
public enum DamagebleType
{
    Gun,
    Turret,
    Traps
}
