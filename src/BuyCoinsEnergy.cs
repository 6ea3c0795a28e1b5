/*
 * Runs the energy shop panel with three configurable buy buttons. Each button pays with coins,
 * souls or a rewarded video. Start finds the currency handlers, wires the buttons and hides the
 * panel. Opening the panel rewires the buttons and refreshes the blood animation. Each purchase
 * checks the energy cap of 5 and the balance, plays feedback, and refreshes the buttons so they
 * reflect the new energy.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BuyEnergyButtonSetup
{
    public Text energyAmount;
    public Text price;
    public BuyEnergyButtonType type;
    public Button buyButton;

    public int priceInt;
    public int energyAmountInt;
}

public class BuyCoinsEnergy : MonoBehaviour {
    public GameObject blocker;
    public SLayout energyPanel;
    public float scaleTime;
    public Animator bloodAnim;
    public ParticleSystem[] energyAdd;
    public BuyEnergyButtonSetup left, middle, right;
    CoinsHandler coins;
    SoulsHandler souls;
    EnergyHandler energy;
    GameSettingsMenu gameSettingsMenu;
    int EnergyVideo;
    // Use this for initialization
    void Start ()
    {
        coins = FindObjectOfType<CoinsHandler>();
        energy = FindObjectOfType<EnergyHandler>();
        souls = FindObjectOfType<SoulsHandler>();
        gameSettingsMenu = FindObjectOfType<GameSettingsMenu>();
        SetAllButtons();
        if(energyPanel!=null)
        {
            energyPanel.scale = 0;
            energyPanel.gameObject.SetActive(false);
        }
        blocker.SetActive(false);
    }

    internal void SetAllButtons()
    {
        SetButtons(left);
        SetButtons(right);
        SetButtons(middle);
    }

    void SetButtons(BuyEnergyButtonSetup buttons)
    {
        if(buttons.price!=null)
        {
            buttons.price.text = buttons.priceInt.ToString();
        }
        if (buttons.energyAmount != null)
        {
            buttons.energyAmount.text = buttons.energyAmountInt.ToString();
        }
        
        // Removing old listeners first keeps repeated SetAllButtons calls from stacking handlers,
        // which would charge once per registration.
        buttons.buyButton.onClick.RemoveAllListeners();
        switch (buttons.type)
        {
            case BuyEnergyButtonType.coins:
                // The lambda reads the setup object when clicked, so edits to its amounts made
                // later still apply.
                buttons.buyButton.onClick.AddListener(() => BuyEnergyByCoins(buttons.energyAmountInt, buttons.priceInt));
                break;
            case BuyEnergyButtonType.souls:
                buttons.buyButton.onClick.AddListener(() => BuyEnergyBySouls(buttons.energyAmountInt, buttons.priceInt));
                break;
            case BuyEnergyButtonType.video:
                buttons.buyButton.onClick.AddListener(() => BuyEnergyByVideo(buttons.energyAmountInt));
                break;
        }
        // 5 is the energy cap used throughout this class; at or above it every buy button is
        // disabled, below it enabled again.
        buttons.buyButton.interactable = PlayerGlobalSettings.Instance.Energy < 5;
    }

    public void OpenEnergy()
    {
        // The panel only opens once CustomMenu is 4 or above.
        if (PlayerGlobalSettings.Instance.CustomMenu >= 4)
        {
            // The no-internet notice is shown whenever the PlayFab client is not logged in, but
            // the panel opens either way.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                energy.noInternet.SetActive(false);
            }
            else
            {
                energy.noInternet.SetActive(true);
            }
            OpenPanel(energyPanel);
            SetAllButtons();
            SetBloodAnim();
        }
    }

    public void CloseEnergy()
    {
        ClosePanel(energyPanel);
    }

    void OpenPanel(SLayout panel)
    {
        if(gameSettingsMenu!=null)
        {
            gameSettingsMenu.HideButtons();
        }
        AudioManager.instance.Click();
        panel.gameObject.SetActive(true);
        panel.Animate(scaleTime, () => panel.scale = 1);
        blocker.SetActive(true);
    }

    void ClosePanel(SLayout panel)
    {
        if (gameSettingsMenu != null)
        {
            gameSettingsMenu.ShowButtons();
        }
        // The menu buttons are restored even when the panel is already closed; the blocker is only
        // removed once the closing animation finishes.
        if (panel != null && panel.gameObject.activeSelf)
        {
            AudioManager.instance.BackButton();
            panel.Animate(scaleTime, () => panel.scale = 0, () => { panel.gameObject.SetActive(false); blocker.SetActive(false); });
        }
    }

    void BuyEnergyByCoins(int energyToBuy, int price)
    {
        if (PlayerGlobalSettings.Instance.Energy < 5)
        {
            // With 100 points and a price of 120, the result is -20, so the purchase is refused
            // and the bank banner opens.
            if (PlayerGlobalSettings.Instance.Points - price >= 0)
            {
                AudioManager.instance.Click();
                // The negative amount subtracts the price from the coins.
                coins.AddCoinsAnimation(-price, true);
                energy.AddEnergyFixed(energyToBuy);
                SetBloodAnim();
                PlayParticles();
            }
            else
            {
                AudioManager.instance.NoCoins();
                MiniBank.instance?.OpenBanner();
            }
            // The buttons are refreshed after both outcomes so their interactable state matches
            // the new energy.
            SetAllButtons();
        }
    }

    void BuyEnergyBySouls(int energyToBuy, int price)
    {
        if (PlayerGlobalSettings.Instance.Energy < 5)
        {
            if (PlayerGlobalSettings.Instance.Souls - price >= 0)
            {
                AudioManager.instance.Click();
                souls.AddSoulsAnimation(-price, true);
                energy.AddEnergyFixed(energyToBuy);
                SetBloodAnim();
                PlayParticles();
            }
            else
            {
                MiniBank.instance?.OpenBanner();
                AudioManager.instance.NoSouls();
            }
            SetAllButtons();
        }
    }

    void BuyEnergyByVideo(int energy)
    {
        // The amount is stored in a field because the ad callback takes no arguments.
        EnergyVideo = energy;
        SDKManager.Instance.OnADClick(BuyEnergyByVideoCallBack);
    }

    private void BuyEnergyByVideoCallBack()
    {
        // The energy is only granted from the reward callback of the video.
        System.Action action = () => _BuyEnergyByVideo(EnergyVideo);
        AdsModel.Instance.ShowVideoForReward(action);
    }

    void _BuyEnergyByVideo(int energyToAdd)
    {
        energy.AddEnergyFixed(energyToAdd);
        SetAllButtons();
    }

    public void ClosePanelBgButton()
    {
        if (energyPanel != null && energyPanel.gameObject.activeInHierarchy)
            CloseEnergy();
    }

    public void SetBloodAnim()
    {
        // An inactive animator is skipped.
        if (bloodAnim.gameObject.activeInHierarchy)
        {
            bloodAnim.SetBool("full", PlayerGlobalSettings.Instance.Energy >= 5);
        }
    }

    private void PlayParticles()
    {
        foreach(var particles in energyAdd)
        {
            if (particles.gameObject.activeInHierarchy)
            {
                // A running effect is stopped first so every purchase plays it again from the
                // start.
                if (particles.isPlaying)
                {
                    particles.Stop();
                }
                particles.Play();
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseEnergy();
        }
    }

    private void OnDisable()
    {
        // Cancels an animation still running when the component is disabled.
        if (energyPanel != null && energyPanel.isAnimating)
        {
            energyPanel.CancelAnimations();
        }
    }
}
