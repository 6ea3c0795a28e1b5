using UnityEngine;

/// <summary>
/// How long a timed offer stays open after its first showing.
/// </summary>
[CreateAssetMenu(menuName = "Packs/Pack Time")]
public class PackTimeAsset : ScriptableObject
{
    [SerializeField] float lifeTimeInHours = 24f;

    /// <summary>
    /// In hours.
    /// </summary>
    internal float GetLifeTime()
    {
        return lifeTimeInHours;
    }
}
