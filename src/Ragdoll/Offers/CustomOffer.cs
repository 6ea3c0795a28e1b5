using System;
using System.Collections.Generic;
using AnalyticsModule;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions.CharacterStore;

namespace Ragdoll.Offers
{
    // The offers of a level. After loosesToOffer lost bot matches in a row: one more chance when a
    // hit would kill the player (for a rewarded video), and at game over a locked hero to play the
    // next match with (for a rewarded video). Once the player has winsToRate wins: rating the game,
    // asked once.
    public class CustomOffer : MonoBehaviour
    {
        public static CustomOffer instance;

        const string loosesKey = "OfferLooses";
        const string rentKey = "RentedHero";
        const string rentPreviousKey = "RentPreviousHero";

        // The offers' canvas; the results screen gives it its camera.
        public Canvas current;
        public OfferProperty moreChanceProperty;
        public OfferProperty rateGameProperty;
        public OfferProperty characterRentProperty;
        public int loosesToOffer = 2;
        public int winsToRate = 3;
        [Tooltip("The heroes that may be rented while locked")]
        public HeroType[] heroesToRent;

        bool moreChanceShown;
        Action refuseMoreChance;
        float timeScaleBefore;
        CharacterObject rentHero;

        void Awake()
        {
            instance = this;
            moreChanceProperty.Bind(AcceptMoreChance, () => CloseMoreChance(true));
            rateGameProperty.Bind(() => Rate(DevToDevController.RateButtonType.yes), () => Rate(DevToDevController.RateButtonType.no));
            characterRentProperty.Bind(AcceptRent, characterRentProperty.Hide);
        }

        static int Looses => PlayerPrefs.GetInt(loosesKey, 0);

        // Counts the lost matches in a row; a win starts again from zero.
        public void LoosesCounting(bool lose)
        {
            PlayerPrefs.SetInt(loosesKey, lose ? Looses + 1 : 0);
        }

        // True while the one-more-chance banner waits for the player's answer.
        public bool IsOneMoreChance()
        {
            return refuseMoreChance != null;
        }

        internal bool CanOfferMoreChance()
        {
            return !moreChanceShown && Looses >= loosesToOffer && AdsModel.Instance != null
                && !SceneManager.GetActiveScene().name.StartsWith("Tutorial");
        }

        // The game stands still until the player answers; onRefuse deals the held hit.
        internal void ShowMoreChance(Action onRefuse)
        {
            moreChanceShown = true;
            refuseMoreChance = onRefuse;
            timeScaleBefore = Time.timeScale;
            Time.timeScale = 0f;
            moreChanceProperty.Show();
        }

        // The hit stays spared only when the rewarded video has been watched.
        void AcceptMoreChance()
        {
            AdsModel.Instance.ShowVideoForReward(() => CloseMoreChance(false));
        }

        void CloseMoreChance(bool refused)
        {
            Action refuse = refuseMoreChance;
            refuseMoreChance = null;
            Time.timeScale = timeScaleBefore;
            moreChanceProperty.Hide();
            if (refused)
            {
                refuse?.Invoke();
            }
        }

        public bool IsAnyOffersInThisGameOver()
        {
            return moreChanceShown || IsRateReady() || IsRentReady();
        }

        public void ShowRentAndRate()
        {
            if (IsRateReady())
            {
                PlayerGlobalSettings.Instance.RateFirstTimeShowed = true;
                PlayerGlobalSettings.Instance.SaveToDefaultPath();
                rateGameProperty.Show();
            }
            else if (IsRentReady())
            {
                rentHero = RentableHero();
                characterRentProperty.Show();
            }
        }

        bool IsRateReady()
        {
            return !PlayerGlobalSettings.Instance.RateFirstTimeShowed && PlayFabStats.instance != null
                && PlayFabStats.instance.GetStatistic(StatName.wins) >= winsToRate;
        }

        bool IsRentReady()
        {
            return Looses >= loosesToOffer && AdsModel.Instance != null && !PlayerPrefs.HasKey(rentKey) && RentableHero() != null;
        }

        void Rate(DevToDevController.RateButtonType answer)
        {
            AnalyticsModuleManager.instance?.devToDev.LogRate(answer);
            if (answer == DevToDevController.RateButtonType.yes)
            {
                Application.OpenURL("market://details?id=" + Application.identifier);
            }
            rateGameProperty.Hide();
        }

        void AcceptRent()
        {
            AdsModel.Instance.ShowVideoForReward(() =>
            {
                characterRentProperty.Hide();
                Rent(rentHero);
            });
        }

        // The rented hero is unlocked and chosen until the next game over (OnRentingEnd).
        static void Rent(CharacterObject hero)
        {
            CharacterObject previous = PlayerGlobalSettings.Instance.GetCurrentObject();
            previous.isSelected = false;
            LoadManager.SaveCharacterData(previous);
            hero.isUnlocked = true;
            hero.isSelected = true;
            LoadManager.SaveCharacterData(hero);
            PlayerPrefs.SetInt(rentPreviousKey, (int)previous.characterType);
            PlayerPrefs.SetInt(rentKey, (int)hero.characterType);
            PlayerGlobalSettings.Instance.LoadSelectedCharacter();
        }

        // At a game over after a rent: the rented hero is locked again and the hero chosen before
        // it is chosen again.
        public static void OnRentingEnd()
        {
            if (!PlayerPrefs.HasKey(rentKey))
            {
                return;
            }
            CharacterObject rented = LoadHero((HeroType)PlayerPrefs.GetInt(rentKey));
            rented.isUnlocked = false;
            rented.isSelected = false;
            LoadManager.SaveCharacterData(rented);
            CharacterObject previous = LoadHero((HeroType)PlayerPrefs.GetInt(rentPreviousKey));
            previous.isSelected = true;
            LoadManager.SaveCharacterData(previous);
            PlayerPrefs.DeleteKey(rentKey);
            PlayerGlobalSettings.Instance.LoadSelectedCharacter();
        }

        // A random locked hero of heroesToRent; null when all of them are unlocked.
        CharacterObject RentableHero()
        {
            var heroes = new List<CharacterObject>();
            foreach (HeroType type in heroesToRent)
            {
                CharacterObject hero = LoadHero(type);
                if (!hero.isUnlocked)
                {
                    heroes.Add(hero);
                }
            }
            return heroes.Count > 0 ? heroes[UnityEngine.Random.Range(0, heroes.Count)] : null;
        }

        static CharacterObject LoadHero(HeroType type)
        {
            var hero = ScriptableObject.CreateInstance<CharacterObject>();
            hero.characterType = type;
            hero = LoadManager.LoadCharacterData(hero);
            // A hero never saved loads with the default type.
            hero.characterType = type;
            return hero;
        }
    }
}
