/*
 * One store hero: its asset data, saved as characterType plus .json under the character path, and
 * the store buttons for each way to get it. Buying with coins or souls, finishing the ad count or
 * following the link all end in Unlock, then Select, then Save, and Play only selects. Select has
 * the other heroes unselected first, so one stays selected. Each setup clears a button's listeners
 * before adding its own, so showing the hero again does not stack handlers.
 */
using System;
using System.IO;
using Ragdoll.Roulette;
using UnityEngine.UI.Extensions.Managers;

namespace UnityEngine.UI.Extensions.CharacterStore
{
    /// <summary>
    /// One hero of the store: its model on the store stage, its saved state (Save/Characters/), how
    /// it is sold and its cell. The Setup methods wire the store's buttons for this hero; the int
    /// passed to them is the index of the hero shown, this one.
    /// </summary>
    [Serializable]
    public class Character
    {
        public GameObject current;
        public CharacterObject data;
        public StoreData storeData = new StoreData();
        public CharacterCell cell;
        [SerializeField] Sprite lockedSprite, unlockedSprite, selectedSprite;

        /// <summary>
        /// Reads the hero's save; a hero never saved yet is saved with the defaults of its asset.
        /// </summary>
        internal void Init()
        {
            // A saved file is loaded; otherwise the asset's defaults are written, so the file
            // exists from here on.
            if (File.Exists(PathManager.GetCharacterPath() + data.characterType + ".json"))
                data = LoadManager.LoadCharacterData(data);
            else
                data = LoadManager.SaveCharacterData(data);
            // A hero without a cell gets no sprite update.
            UpdateCell(cell != null ? cell.img : null);
        }

        internal CharacterObject GetData()
        {
            return data;
        }

        internal bool isUnlocked()
        {
            return data.isUnlocked;
        }

        internal Sprite GetCorrectSprite()
        {
            // Selected outranks unlocked, and unlocked outranks locked.
            return data.isSelected ? selectedSprite : data.isUnlocked ? unlockedSprite : lockedSprite;
        }

        internal void SetUnselected()
        {
            data.isSelected = false;
            // The flag is saved at once and only this hero's cell image is refreshed.
            Save(cell != null ? cell.img : null);
        }

        internal void SetupButtonPoints(int index, Button play, Button points, Button souls, Text price, Image img,
            Action unselectOthers, Image winInRoulette, Image getInDailyGift)
        {
            SetupPrice(storeData.points, index, play, points, souls, price, img, unselectOthers, bought =>
            {
                // The handler refuses a price above the balance itself (its sound and the mini bank).
                bool enough = PlayerGlobalSettings.Instance.Points >= storeData.points;
                // enough is read before the coins change: with price 500 and 300 points it is
                // false and the hero stays locked.
                Object.FindObjectOfType<CoinsHandler>().AddCoinsAnimation(-storeData.points);
                if (enough)
                    bought();
            });
        }

        internal void SetupButtonSouls(int index, Button play, Button souls, Button points, Text price, Image img,
            Action unselectOthers, Image winInRoulette, Image getInDailyGift)
        {
            // bought goes to BuyForSouls as its callback.
            SetupPrice(storeData.souls, index, play, souls, points, price, img, unselectOthers,
                bought => Object.FindObjectOfType<SoulsHandler>().BuyForSouls(storeData.souls, bought));
        }

        internal void SetupButtonAds(Button ads, Button play, int index, Action unselectOthers, Image img, Text adsText, Image fill)
        {
            // The progress shows before any video is watched.
            ShowAds(adsText, fill);
            ads.onClick.RemoveAllListeners();
            ads.onClick.AddListener(() => AdsModel.Instance.ShowVideoForReward(() =>
            {
                // Example: with ads 3, the third finished video makes adsShowed 3, which unlocks
                // the hero, hides the ad button and shows Play.
                data.adsShowed++;
                DailyQuestData.Instance?.AddStatistic(DailyStatName.watchAds, 1);
                RouletteModManager.instance?.OnAdsShowed();
                if (data.adsShowed >= storeData.ads)
                {
                    Unlock(unselectOthers, img);
                    ads.gameObject.SetActive(false);
                    SetupPlay(play, index, unselectOthers, img);
                }
                else
                    Save(img);
                ShowAds(adsText, fill);
            }));
        }

        internal void SetupFacebook(Button facebook, Button play, int index, Action unselectOthers, Image img)
        {
            SetupLink(facebook, play, index, unselectOthers, img);
        }

        internal void SetupInsta(Button instagram, Button play, int index, Action unselectOthers, Image img)
        {
            SetupLink(instagram, play, index, unselectOthers, img);
        }

        // A bought hero gets Play; a locked one that costs this currency gets its buy button with
        // the price, and the other currency's button is hidden.
        void SetupPrice(int price, int index, Button play, Button buy, Button other, Text priceText, Image img,
            Action unselectOthers, Action<Action> pay)
        {
            // Example: points 0 and souls 200: the coins setup hides its button and returns, the
            // souls setup shows its button with 200 and hides the coins one.
            if (isUnlocked())
            {
                buy.gameObject.SetActive(false);
                SetupPlay(play, index, unselectOthers, img);
                return;
            }
            play.gameObject.SetActive(false);
            buy.gameObject.SetActive(price > 0);
            // A price of 0 means this currency does not sell the hero; the other button is left as
            // it is.
            if (price <= 0)
                return;
            other.gameObject.SetActive(false);
            priceText.text = price.ToString();
            buy.onClick.RemoveAllListeners();
            // pay decides whether the unlock below runs.
            buy.onClick.AddListener(() => pay(() =>
            {
                Unlock(unselectOthers, img);
                DailyQuestData.Instance?.AddStatistic(DailyStatName.buyChar, 1);
                RouletteModManager.instance?.OnPurchaseCharacter();
                AnalyticsModuleManager.instance?.devToDev.LogPurchaseCharacter(data.characterType.ToString());
                AnalyticsModuleManager.instance?.devToDev.IncrementCharacters();
                buy.gameObject.SetActive(false);
                SetupPlay(play, index, unselectOthers, img);
            }));
        }

        void SetupLink(Button button, Button play, int index, Action unselectOthers, Image img)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // The unlock follows opening the link, with no further condition.
                Application.OpenURL(storeData.link);
                Unlock(unselectOthers, img);
                button.gameObject.SetActive(false);
                SetupPlay(play, index, unselectOthers, img);
            });
        }

        // Play chooses this hero; the menu's play buttons start the match.
        void SetupPlay(Button play, int index, Action unselectOthers, Image img)
        {
            play.gameObject.SetActive(true);
            play.onClick.RemoveAllListeners();
            play.onClick.AddListener(() =>
            {
                Select(unselectOthers, img);
            });
        }

        void Unlock(Action unselectOthers, Image img)
        {
            data.isUnlocked = true;
            Select(unselectOthers, img);
        }

        void Select(Action unselectOthers, Image img)
        {
            // Others are unselected only when this hero was not already selected, and before its
            // own flag is set.
            if (!data.isSelected)
                unselectOthers();
            data.isSelected = true;
            Save(img);
            // Runs after the save, so the selection is on disk when PlayerGlobalSettings reloads
            // it.
            PlayerGlobalSettings.Instance.LoadSelectedCharacter();
        }

        void Save(Image img)
        {
            // data takes what SaveCharacterData returns, as with loading.
            data = LoadManager.SaveCharacterData(data);
            UpdateCell(img);
        }

        void UpdateCell(Image img)
        {
            // A missing image or an unset sprite leaves the cell as it is.
            if (img != null && GetCorrectSprite() != null)
                img.sprite = GetCorrectSprite();
        }

        void ShowAds(Text adsText, Image fill)
        {
            adsText.text = data.adsShowed + "/" + storeData.ads;
            // Example: 1 of 3 videos shows "1/3" and fills 0.333.
            fill.fillAmount = (float)data.adsShowed / storeData.ads;
        }
    }
}
