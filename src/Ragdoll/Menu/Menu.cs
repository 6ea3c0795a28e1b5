using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.CharacterStore;
using UnityEngine.UI.Extensions.Managers;

namespace Ragdoll.Menu
{
    /// <summary>
    /// The main menu: starts a match, opens and closes the hero store and the daily bonus, and
    /// slides the side buttons away while a bonus panel covers the screen.
    /// </summary>
    internal class Menu : MonoBehaviour
    {
        // Modes LevelManager hands to Launcher.StartGame: 2 is an online duel, any other value a
        // single match against a bot.
        const int SingleMode = 1;
        const int OnlineMode = 2;

        [SerializeField] internal SlideButton Settings;
        [SerializeField] internal SlideButton Quests;
        [SerializeField] internal SlideButton Achievements;
        [SerializeField] internal SlideButton characterStoreBackButton;
        [SerializeField] internal StoreCharacters store;
        [SerializeField] MenuButtons buttons;
        [SerializeField] GameObject bonusPanel;
        [SerializeField] GameObject energyUI;

        int storeIndex;

        void Awake()
        {
            ScrollPositionController.OnIndexChange += OnIndexChange;
        }

        void OnDestroy()
        {
            ScrollPositionController.OnIndexChange -= OnIndexChange;
        }

        void Start()
        {
            buttons.playSingle.onClick.AddListener(() => Play(SingleMode));
            buttons.playOnline.onClick.AddListener(() => Play(OnlineMode));
            buttons.openStore.onClick.AddListener(OpenStore);
            buttons.closeStore.onClick.AddListener(CloseStore);
            buttons.bonus.onClick.AddListener(OpenBonus);
            buttons.bonus.gameObject.SetActive(false);
            bonusPanel.SetActive(false);

            characterStoreBackButton.SlideOut();
            EnergyUIHandler();
        }

        void OnIndexChange(int index)
        {
            storeIndex = index;
        }

        /// <summary>
        /// A match needs energy; without it the energy shop opens instead.
        /// </summary>
        void Play(int mode)
        {
            if (PlayerGlobalSettings.Instance.Energy <= 0)
            {
                FindObjectOfType<BuyCoinsEnergy>()?.OpenEnergy();
                return;
            }
            AudioManager.instance?.PlayOneShotUiMixer(AudioManager.instance.audioFiles?.fightButton);
            // A match from the menu is a new one: Launcher waits for the mode instead of continuing the last PvP series.
            PlayerGlobalSettings.Instance.isFromPvp = false;
            if (mode == OnlineMode)
                LevelManager.LoadGame(mode);
            else
                LevelManager.LoadGameWithFader(mode);
        }

        internal bool IsStoreActive()
        {
            return store != null && store.IsStore;
        }

        void OpenStore()
        {
            if (IsStoreActive())
                return;
            AudioManager.instance?.Click();
            store.IsStore = true;
            Settings.SlideOut();
            characterStoreBackButton.SlideIn();
            ScrollPosition();
        }

        void CloseStore()
        {
            if (!IsStoreActive())
                return;
            AudioManager.instance?.BackButton();
            store.IsStore = false;
            store.SetLogo();
            characterStoreBackButton.SlideOut();
            Settings.SlideIn();
        }

        /// <summary>
        /// Shows the hero at the current store index again, so its buttons match what is owned.
        /// </summary>
        internal void ScrollPosition()
        {
            FindObjectOfType<ScrollPositionController>()?.SetScrollPosition(storeIndex);
        }

        /// <summary>
        /// The daily gift is ready: the bonus button appears.
        /// </summary>
        internal void ActivateBonusButtonOnReady()
        {
            buttons.bonus.gameObject.SetActive(true);
        }

        void OpenBonus()
        {
            AudioManager.instance?.Click();
            bonusPanel.SetActive(true);
            SlideSideButtons(false);
        }

        /// <summary>
        /// The gift is taken: the bonus panel and button go and the side buttons come back.
        /// </summary>
        internal void EveryBonusBack()
        {
            bonusPanel.SetActive(false);
            buttons.bonus.gameObject.SetActive(false);
            SlideSideButtons(true);
        }

        void SlideSideButtons(bool slideIn)
        {
            SlideButton first = IsStoreActive() ? characterStoreBackButton : Settings;
            foreach (var button in new[] { first, Quests, Achievements })
            {
                if (slideIn)
                    button.SlideIn();
                else
                    button.SlideOut();
            }
        }

        /// <summary>
        /// The energy bar shows once the menu tutorial is over.
        /// </summary>
        internal void EnergyUIHandler()
        {
            energyUI.SetActive(PlayerGlobalSettings.Instance.CustomMenu >= 5);
        }
    }
}
