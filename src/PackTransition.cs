using UnityEngine;

/// <summary>
/// Decides which timed offer the menu shows: the starter offer until it is bought or its time
/// runs out, then the master offer once it has been started.
/// </summary>
public class PackTransition : MonoBehaviour
{
    [SerializeField] StarterPack starter;
    [SerializeField] MasterPack master;

    PackSaveAsset saveAsset = new PackSaveAsset();

    /// <summary>
    /// Not bought, and not shown yet or still within its time.
    /// </summary>
    internal bool IsStarter()
    {
        return !saveAsset.Purchased(PackType.Starter) &&
            (!saveAsset.IsShowed(PackType.Starter) || saveAsset.IsHaveTime(PackType.Starter, starter.GetTimeAsset().GetLifeTime()));
    }

    /// <summary>
    /// Started (ShowMasterBanner(true)), not bought and still within its time.
    /// </summary>
    internal bool IsMaster()
    {
        return saveAsset.IsShowed(PackType.Master) && !saveAsset.Purchased(PackType.Master) &&
            saveAsset.IsHaveTime(PackType.Master, master.GetTimeAsset().GetLifeTime());
    }

    internal void ShowStarter() { starter.ShowButton(); }
    internal void ShowMaster() { master.ShowButton(); }
    internal void HideStarter() { starter.HideButton(); }
    internal void HideMaster() { master.HideButton(); }

    /// <summary>
    /// Opens the offer's banner; first starts the offer (first showing and countdown).
    /// </summary>
    internal void ShowStarterBanner(bool first = false)
    {
        if (first)
            starter.ShowButton();
        starter.OpenBunner();
    }

    internal void ShowMasterBanner(bool first)
    {
        if (first)
            master.ShowButton();
        master.OpenBunner();
    }
}
