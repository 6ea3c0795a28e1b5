// The kinds of trap; each has its damage sound in AudioFiles.trapAudio. Saved as an integer in the
// impact settings, so add new kinds only at the end.
public enum TrapsType
{
    Thorns,
    Bomb,
    Saw
}
