// The setting a level is built in, marked on each level by LevelSettingInfo. Saved as an integer in
// the "settings played" achievement data, so add new settings only at the end.
public enum LevelSetting
{
    Basic,
    Asia,
    City,
    Fantasy,
    Space
}
