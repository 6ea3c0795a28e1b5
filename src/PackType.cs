/// <summary>
/// The timed offers. Each has its own shown, purchased and start-time fields in PlayerGlobalSettings.
/// </summary>
public enum PackType
{
    Starter,
    Master
}
