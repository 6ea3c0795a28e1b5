// The hero specials, in the order of HeroType; none for heroes without one.
public enum SpecialType
{
    none,
    HarleyQueen,
    Aquaman,
    Deadpool,
    PoisonIvy,
    Rick,
    Witcher,
    WonderWoman
}
