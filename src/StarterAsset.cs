/*
 * A starter pack reward stored as a ScriptableObject asset made from the asset menu. It holds
 * souls, coins, premium days and a hero, and exposes them only through internal getter methods.
 */
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;

[CreateAssetMenu(menuName = "Pack/Reward/Starter Pack")]
public class StarterAsset : ScriptableObject
{
    [SerializeField]
    private int SoulsToBuy;
    [SerializeField]
    private int CoinsToBuy;
    [SerializeField]
    private int premiumDays;

    [SerializeField]
    private CharacterObject HeroToBuy;

    internal int Souls()
    {
        return this.SoulsToBuy;
    }

    internal int Coins()
    {
        return this.CoinsToBuy;
    }

    internal int PremiumDays()
    {
        return this.premiumDays;
    }

    internal CharacterObject Hero()
    {
        return this.HeroToBuy;
    }
}
