namespace ModulesBase.Features
{
    /// <summary>
    /// Inspector slot of the daily reward for its background checks; it holds no settings yet.
    /// </summary>
    [System.Serializable]
    internal class BackgroundChecker
    {
    }
}
