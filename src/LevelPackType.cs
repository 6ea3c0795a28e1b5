/// <summary>
/// The level packs. The int value is what PlayerGlobalSettings.OpenedPacks stores.
/// </summary>
public enum LevelPackType
{
    Asia,
    City,
    Fantasy,
    Space
}
