/*
 * Runs a two-level weighted roulette that draws a group first, then an item inside it.
 * ValidateTable lays out cumulative ranges from base chances plus bonuses from RouletteModManager,
 * and PickItem draws from them. TableRun runs as a coroutine on the MonoBehaviour given to
 * AwakeTable; it picks an item, finds locked characters and level packs, and fills the card
 * images. GetItem later turns the stored pick into the final reward, swapping it for coins or
 * souls when it cannot be used as is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;

namespace Ragdoll.Roulette
{
    [System.Serializable]
    public class RouletteTable
    {
        /// <summary>
        /// Ranges follow list order, so order decides which group takes a value on a shared edge.
        /// </summary>
        [SerializeField] internal List<Group> groups = new List<Group>();
        /// <summary>
        /// The second-to-last image shows the result; the others get random sprites.
        /// </summary>
        [SerializeField] List<Image> allCards = new List<Image>();
        /// <summary>
        /// Characters a skin reward can unlock, searched in this order.
        /// </summary>
        [SerializeField] List<HeroType> charsToReward = new List<HeroType>();

        /// <summary>
        /// Coin amounts paid instead of an energy reward of 1, 2, 3, or 4 and more.
        /// </summary>
        [SerializeField] ExchangePricing exchangePricing;

        [System.Serializable] private class Avatar
        {
            [SerializeField] HeroType type;
            [SerializeField] Sprite sprite;

            internal HeroType GetCharacterType() { return type; }
            internal Sprite GetSprite() { return sprite; }
        }

        [System.Serializable] private class LevelPackAvatar
        {
            [SerializeField] LevelPackType type;
            [SerializeField] Sprite sprite;

            internal LevelPackType GetLevelPackType() { return type; }
            internal Sprite GetSprite() { return sprite; }
        }

        [System.Serializable] private struct ExchangePricing
        {
            [SerializeField] internal int PriceForOneEnergy;
            [SerializeField] internal int PriceForTwoEnergy;
            [SerializeField] internal int PriceForThreeEnergy;
            [SerializeField] internal int PriceForFourEnergy;
        }

        /// <summary>
        /// Set in TableRun only when a locked character of that kind exists; otherwise each keeps
        /// its earlier value.
        /// </summary>
        CharacterObject pickedCharacter;
        CharacterObject pickedSpecialCharacter;

        /// <summary>
        /// Set by GetRandomLevelPack: whether any pack is unopened, and the number of the first
        /// such pack.
        /// </summary>
        internal bool hasClosedLevelPack;
        internal int closedLevelPack;

        internal Item pickedItem;
        /// <summary>
        /// Rebuilds all ranges on each call, so bonuses follow the manager's current counters.
        /// Groups use only their base chance, while items use base plus bonus. Groups at 30 and 70
        /// become [0,30] and [30,100]. Items of 5 and 15, with a bonus of 10 on the first, become
        /// [0,15] and [15,30], with a group total of 30.
        /// </summary>
        void ValidateTable()
        {
            float fromG = 0;
            foreach (Group group in groups)
            {
                float fromI = 0;
                foreach (Item item in group.itemsInGroup)
                {
                    float bonus = 0;
                    if (RouletteModManager.instance != null)
                    {
                        // The chain grants at most one group bonus, and premium items get one only
                        // for counts 1 and 3 while that premium is unwon; the ad bonus for rare
                        // items is added on top.
                        if (item.groupType == GroupType.premium && item.count == 1 && RouletteModManager.instance.GetOnePAWonTime()) { bonus += RouletteModManager.instance.PremiumChance(); }
                        else if (item.groupType == GroupType.premium && item.count == 3 && RouletteModManager.instance.GetThreePAWonTime()) { bonus += RouletteModManager.instance.PremiumChance(); }
                        else if (item.groupType == GroupType.energy) { bonus += RouletteModManager.instance.EnergyChance(); }
                        else if (item.groupType == GroupType.epickSkinsAndLevelPacks) { bonus += RouletteModManager.instance.EliteChance(); }
                        else if (item.groupType == GroupType.skins) { bonus += RouletteModManager.instance.SkinChance(); }

                        if (item.itemType == ItemType.rare) { bonus += RouletteModManager.instance.AddShowedAdsChanceToRare(item.groupType); }
                    }
                    // Item ranges restart at 0 in each group because the item draw uses that
                    // group's own total.
                    item.rangeFrom = fromI;
                    fromI = item.rangeTo = fromI + (item.Chance() + bonus);
                }
                group.rangeFrom = fromG;
                fromG = group.rangeTo = fromG + group.Chance();
                group.totalChanceHelperI = fromI;
            }
            totalChanceHelperG = fromG;

            foreach (Group group in groups)
            {
                // Percent divides the base chance by a bonus-inclusive total; in the example above
                // the items show about 16.7 and 50.
                group.percent = group.Chance() / totalChanceHelperG * 100;
                foreach (Item item in group.itemsInGroup) { item.percent = item.Chance() / group.totalChanceHelperI * 100; }
            }
        }
        float totalChanceHelperG;
        void InitializeAllGroups()
        {
            foreach (Group group in groups) { group.GroupAssetInitialization(); }
        }

        /// <summary>
        /// The table is a plain serializable class, so it borrows a MonoBehaviour to run its
        /// coroutine.
        /// </summary>
        internal void AwakeTable(MonoBehaviour mono) { mono.StartCoroutine(TableRun()); }
        IEnumerator TableRun()
        {
            InitializeAllGroups();
            pickedItem = PickItem();
            if (IsHasClosedSkin()) { pickedCharacter = GetLockedHeroType(); }
            // Splits the setup over two frames; the card filling runs on the next frame.
            yield return null;

            if (IsHasClosedSpecialSkin()) { pickedSpecialCharacter = GetSpecialLockedHeroType(); }
            GetRandomLevelPack(); 


            for (int i = 0; i < allCards.Count; i++)
            {
                // The result card mirrors the pick, except that a skin pick with no locked regular
                // skin shows the top coin sprite, in line with the coin swap in GetItem.
                if (i == allCards.Count - 2)
                {
                    if (pickedItem.groupType == GroupType.skins && !IsHasClosedSkin())
                    {
                        Group coins = groups.Find(a => a.groupType == GroupType.coins);
                        int maxCoins = coins.itemsInGroup.Max(a => a.count);
                        allCards[i].sprite = coins.itemsInGroup.Find(a => a.count >= maxCoins).sprite;
                    }
                    else { allCards[i].sprite = pickedItem.sprite; }
                }
                else
                {
                    // Uniform over groups and items, ignoring chances, since these cards do not
                    // decide the reward.
                    int groupIndex = Random.Range(0, groups.Count);
                    int itemIndex = Random.Range(0, groups[groupIndex].itemsInGroup.Count);
                    allCards[i].sprite = groups[groupIndex].itemsInGroup[itemIndex].sprite;
                }
            }

            yield return null;
        }
        /// <summary>
        /// Stops at the first pack in enum order whose number is not in OpenedPacks; when all are
        /// opened the flag ends false.
        /// </summary>
        void GetRandomLevelPack()
        {
            int index;
            foreach (LevelPackType item in System.Enum.GetValues(typeof(LevelPackType)))
            {
                index = (int)item;
                if (!PlayerGlobalSettings.Instance.OpenedPacks.Exists(a => a == index)) { hasClosedLevelPack = true; closedLevelPack = index; break; }
                else { hasClosedLevelPack = false; }
            }
        }

        internal Item PickItem()
        {
            ValidateTable();
            Item itemReturn;
            // CustomMenu 1 always gives top coins and 3 always gives top energy; any other value
            // draws by weight. The energy branch gives a copy with one more than the top count, so
            // the table's item keeps its count.
            if (PlayerGlobalSettings.Instance.CustomMenu == 1)
            {
                Group coins = groups.Find(a => a.groupType == GroupType.coins);
                float maxCoins = coins.itemsInGroup.Max(a => a.count);
                return coins.itemsInGroup.Find(a => a.count >= maxCoins);
            }
            else if (PlayerGlobalSettings.Instance.CustomMenu == 3)
            {
                Group energy = groups.Find(a => a.groupType == GroupType.energy);
                float maxEnergy = energy.itemsInGroup.Max(a => a.count);
                Item item = new Item(energy.itemsInGroup.Find(a => a.count >= maxEnergy));
                item.count += 1;
                return item;
            }
            else
            {
                // Float Random.Range can return either end, and Find takes the first range
                // containing the number, so an edge value goes to the earlier entry.
                float pickedNumberG = Random.Range(0, totalChanceHelperG);
                Group group = groups.Find(a => a.rangeFrom <= pickedNumberG && a.rangeTo >= pickedNumberG);
                float pickedNumberI = Random.Range(0, group.totalChanceHelperI);
                itemReturn = group.itemsInGroup.Find(a => a.rangeFrom <= pickedNumberI && a.rangeTo >= pickedNumberI);
                // When no item range holds the number, the item with the highest base chance is
                // returned.
                if (itemReturn != null) { return itemReturn; }
                else { return group.itemsInGroup.Find(a => a.Chance() == group.itemsInGroup.Max(b => b.Chance())); }
            }
        }

        /// <summary>
        /// Consumes the pick by clearing pickedItem and working on a new Item built from it. Energy
        /// becomes coins when EnergyCount and CustomMenu are both 5 or more. A skin with nothing
        /// left to unlock of its kind becomes coins or souls.
        /// </summary>
        internal Item GetItem(int EnergyCount)
        {
            Item itemInstance = new Item(pickedItem);
            pickedItem = null;

            if (itemInstance.groupType == GroupType.energy)
            {  if (EnergyCount >= 5 && PlayerGlobalSettings.Instance.CustomMenu >= 5) { return ExchangeEnergyForCoins(itemInstance); } else { return itemInstance; }  }
            else if (itemInstance.groupType == GroupType.skins)
            {
                if (itemInstance.itemType == ItemType.usual && !IsHasClosedSkin()) { return ExchangeCharacter(pickedCharacter, itemInstance); }
                else if (itemInstance.itemType == ItemType.rare && !IsHasClosedSpecialSkin()) { return ExchangeCharacter(pickedSpecialCharacter, itemInstance); }
                else { return itemInstance; }
            }
            else { return itemInstance; }
        }

        /// <summary>
        /// A special character yields 300 souls with the top souls sprite; anything else, null
        /// included, yields 2700 coins with the top coin sprite. Either way the result card is
        /// redrawn.
        /// </summary>
        internal Item ExchangeCharacter(CharacterObject charToExchange, Item itemForExchange)
        {
            Group group;
            if (charToExchange != null && charToExchange.isSpecial == true)
            {
                group = groups.Find(a => a.groupType == GroupType.souls);
                itemForExchange.groupType = GroupType.souls;
                itemForExchange.type = RewardType.souls;
                itemForExchange.count = 300;

                int maxSouls = group.itemsInGroup.Max(a => a.count);
                itemForExchange.sprite = group.itemsInGroup.Find(a => a.count >= maxSouls).sprite;
                allCards[allCards.Count - 2].sprite = itemForExchange.sprite;
            }
            else
            {
                group = groups.Find(a => a.groupType == GroupType.coins);
                itemForExchange.groupType = GroupType.coins;
                itemForExchange.type = RewardType.coins;
                itemForExchange.count = 2700;
                int maxCoins = group.itemsInGroup.Max(a => a.count);
                itemForExchange.sprite = group.itemsInGroup.Find(a => a.count >= maxCoins).sprite;
                allCards[allCards.Count - 2].sprite = itemForExchange.sprite;
            }
            return itemForExchange;
        }

        /// <summary>
        /// Energy of 1, 2 or 3 maps to its own price, and any other count to the four-energy price.
        /// The sprite is the first coins item in list order whose count reaches the price. For a
        /// price of 500 and coin items of 100, 600 and 1000, that is the 600 item.
        /// </summary>
        internal Item ExchangeEnergyForCoins(Item itemForExchange)
        {
            Group group = groups.Find(a => a.groupType == GroupType.coins);
            itemForExchange.groupType = GroupType.coins;
            itemForExchange.type = RewardType.coins;

            if (itemForExchange.count == 1) { itemForExchange.count = exchangePricing.PriceForOneEnergy; }
            else if (itemForExchange.count == 2) { itemForExchange.count = exchangePricing.PriceForTwoEnergy; }
            else if (itemForExchange.count == 3) { itemForExchange.count = exchangePricing.PriceForThreeEnergy; }
            else { itemForExchange.count = exchangePricing.PriceForFourEnergy; }

            itemForExchange.sprite = group.itemsInGroup.Find(a => a.count >= itemForExchange.count).sprite;
            allCards[allCards.Count - 2].sprite = itemForExchange.sprite;

            return itemForExchange;
        }

        internal CharacterObject GetPickedCharacter() { return pickedCharacter; }
        internal CharacterObject GetPickedSpecialCharacter() { return pickedSpecialCharacter; }

        /// <summary>
        /// Builds a new list on every call, loading one CharacterObject per charsToReward entry by
        /// its hero name from the character path.
        /// </summary>
        List<CharacterObject> DataSet()
        {
            List<CharacterObject> list = new List<CharacterObject>();
            string customPath;
            customPath = PathManager.GetCharacterPath();

            foreach (HeroType item in charsToReward)
            {
                string name = item.ToString();
                CharacterObject asset = ScriptableObject.CreateInstance<CharacterObject>();
                asset.characterType = item;
                list.Add(LoadManager.Load<CharacterObject>(asset, name, customPath));
                asset.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            }
            return list;
        }

        bool IsHasClosedSkin() { return DataSet().Exists(a => a.isUnlocked == false && a.isSpecial == false); }
        bool IsHasClosedSpecialSkin() { return DataSet().Exists(a => a.isUnlocked == false && a.isSpecial == true); }

        /// <summary>
        /// Prefers the Joker while it is locked, else the first locked non-special character in
        /// charsToReward order, or null. The Joker must be in charsToReward.
        /// </summary>
        CharacterObject GetLockedHeroType()
        {
            List<CharacterObject> list = new List<CharacterObject>();
            list.AddRange(DataSet());

            CharacterObject jocker = list.Find(a => a.characterType == HeroType.Joker);
            if (jocker.isUnlocked == false) { return jocker; }

            return list.Find(a => a.isUnlocked == false && a.isSpecial == false);
        }
        /// <summary>
        /// Same rule with HarleyQueen first, among special characters.
        /// </summary>
        CharacterObject GetSpecialLockedHeroType()
        {
            List<CharacterObject> list = new List<CharacterObject>();
            list.AddRange(DataSet());

            CharacterObject harley = list.Find(a => a.characterType == HeroType.HarleyQueen);
            if (harley.isUnlocked == false) { return harley; }

            return list.Find(a => a.isUnlocked == false && a.isSpecial == true);
        }
    }
}
