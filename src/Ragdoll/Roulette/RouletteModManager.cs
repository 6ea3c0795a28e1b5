/*
 * Keeps one persistent manager that loads or creates seven saved data assets at startup and tracks
 * player activity that shifts the roulette odds. Event methods update one data object and save it
 * at once. The Chance methods turn the stored state into bonus weight for RouletteTable, and the
 * Decrease methods clear or mark that state after a matching reward. All date math uses one
 * timestamp taken in Awake, and each save call's return value replaces the held object.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace Ragdoll.Roulette
{
    class RouletteModManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake and null until a manager wakes, which is why RouletteTable checks
        /// instance before asking for bonuses.
        /// </summary>
        static RouletteModManager Instance; internal static RouletteModManager instance  { get { return Instance; }}
        CoinData coinData;
        SoulsData soulsData;
        SkinData skinData;
        EnergyData energyData;
        EliteGiftsData eliteGiftsData;
        PremiumAccountData premiumAccountData;
        DonationData donationData;

        /// <summary>
        /// Taken once in Awake, so a session that runs past midnight still counts days from launch.
        /// </summary>
        System.DateTime currentDate;
        /// <summary>
        /// True until DecreaseOnePremium raises the counter; after that the weekly premium rule and
        /// weekly entry counting stop.
        /// </summary>
        internal bool GetOnePAWonTime() { return premiumAccountData.WonOneDayTime < 1; }
        internal bool GetThreePAWonTime() { return premiumAccountData.WonThreeDayTime < 1; }
        void Awake()
        {
            // A later duplicate, such as one placed in another scene, destroys its own GameObject
            // so only the first manager survives scene loads.
            if (RouletteModManager.Instance != null && RouletteModManager.Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            RouletteModManager.Instance = this;
            DontDestroyOnLoad(gameObject);

            currentDate = System.DateTime.UtcNow;

            // Every data object must be loaded before OnCheckPremium reads the premium one, so
            // that call comes last.
            CoinAssetInitialization();
            SoulAssetInitialization();
            SkinAssetInitialization();
            EnergyAssetInitialization();
            EliteGiftAssetInitialization();
            PremiumAccountAssetInitialization();
            DonationAssetInitialization();
            OnCheckPremium();
        }

        /// <summary>
        /// Counts distinct days the player entered within the stored game week and game month while
        /// the matching premium is unwon. Remembering the last day number stops a second launch on
        /// the same day from counting twice; the data is saved even when nothing changed.
        /// </summary>
        void OnCheckPremium()
        {
            System.DateTime ds = currentDate;
            if (premiumAccountData.WonOneDayTime < 1)
            {
                int dayNumberGameWeekly = ds.DayNumberInGameWeek(premiumAccountData.firstDayOfGameWeek);
                // The combined bounds admit day numbers 1 to 7.
                if (dayNumberGameWeekly <= 7 && dayNumberGameWeekly >= 1 && premiumAccountData.lastDayNumberOfEnteringGameWeek != dayNumberGameWeekly && ds.IsDayContainsInThisWeek(premiumAccountData.firstDayOfGameWeek) && dayNumberGameWeekly <= 7 && dayNumberGameWeekly >= 0)
                { premiumAccountData.timesPlayerEnteringTheGameInWeek++; premiumAccountData.lastDayNumberOfEnteringGameWeek = dayNumberGameWeekly; }
                premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData);
            }
            if (premiumAccountData.WonThreeDayTime < 1)
            {
                int dayNumberGameMonthly = ds.DayIndexOfGameMonth(premiumAccountData.firstDayOfGameMonth);
                // Unlike the weekly rule, any day index counts here as long as the date falls in
                // the stored game month.
                if (premiumAccountData.lastDayNumberOfEnteringGameMonth != dayNumberGameMonthly && ds.IsDayExistInGameMonth(premiumAccountData.firstDayOfGameMonth))
                { premiumAccountData.timesPlayerEnteringTheGameInMonth++; premiumAccountData.lastDayNumberOfEnteringGameMonth = dayNumberGameMonthly; }
                premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData);
            }
        }

        /// <summary>
        /// Restarts SkinChance from zero days.
        /// </summary>
        internal void OnPurchaseCharacter()
        {
            skinData.DateOfTheLastCharacterPurchase = currentDate;
            skinData = SaveAndLoad.SaveSkinMod(skinData);
        }

        /// <summary>
        /// Restarts EliteChance from zero days.
        /// </summary>
        internal void OnPlayWithPeople()
        {
            eliteGiftsData.LastOnlinePlayDate = currentDate;
            eliteGiftsData = SaveAndLoad.SaveEliteGiftsMod(eliteGiftsData);
        }

        /// <summary>
        /// Losses build a streak for EnergyChance and any non-loss clears it, so 4 losses then a
        /// win give 0.
        /// </summary>
        internal void OnLooseCount(bool isLoose)
        {
            if (isLoose) { energyData.losesCount++; }
            else { energyData.losesCount = 0;}
            energyData = SaveAndLoad.SaveEnergyMod(energyData);
        }

        /// <summary>
        /// Makes IsDonateActual true for 14 days.
        /// </summary>
        internal void OnDonate()
        {
            donationData.dateTimeOfLastDonation = currentDate;
            donationData = SaveAndLoad.SaveDonationAsset(donationData);
        }

        /// <summary>
        /// Donation data has no ad counter here; DecreaseShowedAdsChance later clears one group's
        /// counter.
        /// </summary>
        internal void OnAdsShowed()
        {
            coinData.ShowedAds++;
            soulsData.ShowedAds++;
            skinData.ShowedAds++;
            energyData.ShowedAds++;
            eliteGiftsData.ShowedAds++;
            premiumAccountData.ShowedAds++;

            coinData = SaveAndLoad.SaveCoinMod(coinData);
            soulsData = SaveAndLoad.SaveSoulMod(soulsData);
            skinData = SaveAndLoad.SaveSkinMod(skinData);
            energyData = SaveAndLoad.SaveEnergyMod(energyData);
            eliteGiftsData = SaveAndLoad.SaveEliteGiftsMod(eliteGiftsData);
            premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData);
        }

        /// <summary>
        /// Compares ticks, so a donation at noon on day 1 stays actual through noon on day 15 and
        /// ends at the next tick.
        /// </summary>
        internal bool IsDonateActual()
        {
            if (donationData.dateTimeOfLastDonation.AddDays(14).Ticks >= currentDate.Ticks) { return true; }
            return false;
        }

        /// <summary>
        /// Each loop adds one per ad, so the result equals the group's ShowedAds, or 0 when that is
        /// zero or less; 4 ads give 4. Any other GroupType gives 0.
        /// </summary>
        internal float AddShowedAdsChanceToRare(GroupType type)
        {
            float value = 0;
            switch (type)
            {
                case GroupType.energy:          for (int i = 1; i <= energyData.ShowedAds; i++) { value++; }   break;
                case GroupType.epickSkinsAndLevelPacks:  for (int i = 1; i <= eliteGiftsData.ShowedAds; i++) { value++; }   break;
                case GroupType.coins:           for (int i = 1; i <= coinData.ShowedAds; i++) { value++; }   break;
                case GroupType.premium:         for (int i = 1; i <= premiumAccountData.ShowedAds; i++) { value++; }   break;
                case GroupType.souls:           for (int i = 1; i <= soulsData.ShowedAds; i++) { value++; }   break;
                case GroupType.skins:           for (int i = 1; i <= skinData.ShowedAds; i++) { value++; }   break;
            }
            return value;
        }

        /// <summary>
        /// Gives 80 for at least 3 entry days this game week with no one-day premium won. Otherwise
        /// it gives 80 for at least 8 entry days this game month with no three-day premium won, and
        /// else 0. It is never more than 80.
        /// </summary>
        internal float PremiumChance()
        {
            float value = 0;

            if (premiumAccountData.timesPlayerEnteringTheGameInWeek >= 3 && premiumAccountData.WonOneDayTime < 1) { value += 80f; }
            else if (premiumAccountData.timesPlayerEnteringTheGameInMonth >= 8 && premiumAccountData.WonThreeDayTime < 1) { value += 80f; }
            return value;
        }

        internal float EnergyChance()
        {
            float value = 0;
            // Adds 10 per full five losses: 12 losses give 20 and 4 give 0.
            for (int i = 1; i <= energyData.losesCount; i++)
            {
                if (i % 5 == 0) { value += 10f; }
            }
            return value;
        }

        internal float SkinChance()
        {
            float value = 0;
            // Only day-of-year is compared. A purchase on day 100 with today on day 111 gives 11
            // days and 4 points, while a negative gap, as across a new year, runs no loop and
            // gives 0.
            int daysSincePurchase = currentDate.DayOfYear - skinData.DateOfTheLastCharacterPurchase.DayOfYear;
            for (int i = 1; i <= daysSincePurchase; i++)
            {
                if (i % 5 == 0) { value += 2f; }
            }
            return value;
        }

        internal float EliteChance()
        {
            float value = 0;
            // Counts days the same way as SkinChance but adds 4 per full 14 days: 30 days give 8.
            int daysSinceOnlinePlay = currentDate.DayOfYear - eliteGiftsData.LastOnlinePlayDate.DayOfYear;
            for (int i = 1; i <= daysSinceOnlinePlay; i++)
            {
                if (i % 14 == 0) { value += 4f; }
            }
            return value;
        }

        /// <summary>
        /// Clears only the given group's counter, dropping its rare-item ad bonus to 0.
        /// </summary>
        internal void DecreaseShowedAdsChance(GroupType type)
        {
            switch (type)
            {
                case GroupType.energy: energyData.ShowedAds = 0; energyData = SaveAndLoad.SaveEnergyMod(energyData); break;
                case GroupType.epickSkinsAndLevelPacks:  eliteGiftsData.ShowedAds = 0; eliteGiftsData = SaveAndLoad.SaveEliteGiftsMod(eliteGiftsData); break;
                case GroupType.coins: coinData.ShowedAds = 0; coinData = SaveAndLoad.SaveCoinMod(coinData); break;
                case GroupType.premium: premiumAccountData.ShowedAds = 0; premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData); break;
                case GroupType.souls: soulsData.ShowedAds = 0; soulsData = SaveAndLoad.SaveSoulMod(soulsData); break;
                case GroupType.skins: skinData.ShowedAds = 0; skinData = SaveAndLoad.SaveSkinMod(skinData); break;
            }
        }

        /// <summary>
        /// Marks the one-day premium as won; see GetOnePAWonTime.
        /// </summary>
        internal void DecreaseOnePremium()
        {
            premiumAccountData.WonOneDayTime++; premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData);
        }

        /// <summary>
        /// Marks the three-day premium as won, ending monthly entry counting and the monthly
        /// premium rule.
        /// </summary>
        internal void DecreaseThreePremium()
        {
            premiumAccountData.WonThreeDayTime++; premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData);
        }
        /// <summary>
        /// Clears the loss streak the way a win does, so EnergyChance returns 0.
        /// </summary>
        internal void DecreaseEnergy()
        {
            energyData.losesCount = 0;
            energyData = SaveAndLoad.SaveEnergyMod(energyData);
        }

        internal void DecreaseSkin()
        {
            skinData.DateOfTheLastCharacterPurchase = currentDate;
            skinData = SaveAndLoad.SaveSkinMod(skinData);
        }

        internal void DecreaseElite()
        {
            eliteGiftsData.LastOnlinePlayDate = currentDate;
            eliteGiftsData = SaveAndLoad.SaveEliteGiftsMod(eliteGiftsData);
        }
        /// <summary>
        /// Each AssetInitialization method follows this pattern. It creates a runtime instance,
        /// names it, and hides it from hierarchy and inspector. It also keeps the instance from
        /// unused-asset unloading, then writes it as the default file when none exists or loads the
        /// stored values otherwise.
        /// </summary>
        void DonationAssetInitialization()
        {
            donationData = ScriptableObject.CreateInstance<DonationData>();
            donationData.name = PathsAndNames.DonationFileName;
            donationData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.DonationPath())) { donationData = SaveAndLoad.SaveDonationAsset(donationData); }
            else { donationData = SaveAndLoad.LoadDonationAsset(donationData); }
        }
        void CoinAssetInitialization()
        {
            coinData = ScriptableObject.CreateInstance<CoinData>();
            coinData.name = PathsAndNames.CoinFileName;
            coinData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.CoinModPath())) { coinData = SaveAndLoad.SaveCoinMod(coinData); }
            else { coinData = SaveAndLoad.LoadCoinMod(coinData); }
        }
        void SoulAssetInitialization()
        {
            soulsData = ScriptableObject.CreateInstance<SoulsData>();
            soulsData.name = PathsAndNames.SoulFileName;
            soulsData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.SoulModPath())) { soulsData = SaveAndLoad.SaveSoulMod(soulsData); }
            else { soulsData = SaveAndLoad.LoadSoulMod(soulsData); }
        }
        void SkinAssetInitialization()
        {
            skinData = ScriptableObject.CreateInstance<SkinData>();
            skinData.name = PathsAndNames.SkinFileName;
            skinData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.SkinModPath())) { skinData = SaveAndLoad.SaveSkinMod(skinData); }
            else { skinData = SaveAndLoad.LoadSkinMod(skinData); }
        }
        void EnergyAssetInitialization()
        {
            energyData = ScriptableObject.CreateInstance<EnergyData>();
            energyData.name = PathsAndNames.EnergyFileName;
            energyData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.EnergyModPath())) { energyData = SaveAndLoad.SaveEnergyMod(energyData); }
            else { energyData = SaveAndLoad.LoadEnergyMod(energyData); }
        }
        void EliteGiftAssetInitialization()
        {
            eliteGiftsData = ScriptableObject.CreateInstance<EliteGiftsData>();
            eliteGiftsData.name = PathsAndNames.EliteGiftFileName;
            eliteGiftsData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.EliteGiftModPath())) { eliteGiftsData = SaveAndLoad.SaveEliteGiftsMod(eliteGiftsData); }
            else { eliteGiftsData = SaveAndLoad.LoadEliteGiftsMod(eliteGiftsData); }
        }
        /// <summary>
        /// Holds the week and month anchors and counters used by OnCheckPremium and PremiumChance.
        /// </summary>
        void PremiumAccountAssetInitialization()
        {
            premiumAccountData = ScriptableObject.CreateInstance<PremiumAccountData>();
            premiumAccountData.name = PathsAndNames.PremiumAccountFileName;
            premiumAccountData.hideFlags = HideFlags.DontUnloadUnusedAsset | HideFlags.HideInHierarchy | HideFlags.HideInInspector;
            if (!File.Exists(PathsAndNames.PremiumAccountModPath())) { premiumAccountData = SaveAndLoad.SavePremiumMod(premiumAccountData); }
            else { premiumAccountData = SaveAndLoad.LoadPremiumMod(premiumAccountData); }
        }
    }
}
