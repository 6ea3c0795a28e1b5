// The switches of the settings panel, each tied to one flag of PlayerGlobalSettings by SettingButton.
public enum SettingType
{
    music,
    sound,
    vibration
}
