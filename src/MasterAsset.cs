/*
 * Asset describing a master pack reward: souls, coins, premium days and a list of heroes, exposed
 * through read-only accessor methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions.CharacterStore;


[CreateAssetMenu(menuName = "Pack/Reward/Master Pack")]
public class MasterAsset : ScriptableObject
{
    [SerializeField]
    private int SoulsToBuy;
    [SerializeField]
    private int CoinsToBuy;
    [SerializeField]
    private int premiumDays;

    internal int Souls() { return SoulsToBuy; }
    internal int Coins() { return CoinsToBuy; }
    internal int PremiumDays() { return premiumDays; }
    [SerializeField]
    private List<CharacterObject> heroes = new List<CharacterObject>();
    /// <summary>
    /// Returns the serialized list itself, so changes made by callers alter the asset's list.
    /// </summary>
    internal List<CharacterObject> Heros() { return heroes; }
}
