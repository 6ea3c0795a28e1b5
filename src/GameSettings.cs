/*
 * Drives the settings panel in the menu and in game. Start wires the control-scheme buttons and
 * the info and flee buttons, and DrawMenu refreshes the toggle buttons and flee visibility
 * whenever the panel is drawn. Each toggle click flips its state, rebinds its listener and adjusts
 * audio through AudioManager. The chosen control scheme is stored in PlayerGlobalSettings and
 * saved at once, and the input button highlight follows that stored value. Flee leaves a match
 * through an ad callback, disconnecting from Photon in PvP when connected and otherwise fading
 * back to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Ragdoll;
using UnityEngine.SceneManagement;
using Photon.Pun;
using DevToDev;
using System;

public class GameSettings : MonoBehaviour {//menu and in game

    public SLayout sSettings;
    public SettingButton[] buttons;
    public Button info, flee;
    public SLayout infoBG, infoBanner;
    public Text infoText;
    public GameObject restoreButton;
    [Header("Input")]
    public Sprite normalBG, selectedBG;
    public InputSelectButton[] inputButtons;
    InputSelector selector;
    void Start()
    {
        EnableInputAnim(false);
        selector = FindObjectOfType<InputSelector>();
        SetButtonsColor((InputType)PlayerGlobalSettings.Instance.ControlsType);
        // type is copied into a local on each iteration, so each listener captures its own
        // InputType instead of reading the array through the shared loop index.
        for(int i = 0; i < inputButtons.Length; i++)
        {
            InputType type = inputButtons[i].type;
            inputButtons[i].button.onClick.AddListener(() => { SelectControls(type); });
        }
        info.onClick.AddListener(() => { OpenInfo(); });
        flee.onClick.AddListener(() => { Flee(); });
        infoBG.gameObject.SetActive(false);
    }
    private void ShowRestoreButton(bool show)
    {
        restoreButton.SetActive(false);
    }

    internal void EnableInputAnim(bool enable)
    {
        foreach (InputSelectButton ins in inputButtons)
            ins.anim.enabled = enable;
    }

    private void OpenInfo()
    {
        if (infoBG.isAnimating)
            infoBG.CancelAnimations();
        if (infoBanner.isAnimating)
            infoBanner.CancelAnimations();
        infoBG.color = Color.clear;
        infoBanner.scale = 0;
        infoBG.gameObject.SetActive(true);
        // Both animations start from the clear background and zero scale set above, so reopening
        // during a close restarts from hidden.
        infoBG.Animate(0.15f, () => {
            infoBG.color = new Color(0, 0, 0, 0.5f);
        }, null); 
        infoBanner.Animate(0.15f, () => {
            infoBanner.scale = 1;
        }, null);
        infoText.text = "Ragdoll Rage Heroes arena\nVersion : " + Application.version + "\nDeveloped by RenvaLor\nProduced by Talrinix\nsupport: support@publisher.example\n© Jane Doe, 2019";
    }

    public void CloseInfo()
    {
        // Closing runs only while the info panel is shown, and the background is deactivated once
        // its fade completes.
        if (infoBG.gameObject.activeSelf)
        {
            if (infoBG.isAnimating)
                infoBG.CancelAnimations();
            if (infoBanner.isAnimating)
                infoBanner.CancelAnimations();
            infoBG.Animate(0.15f, () =>
            {
                infoBG.color = Color.clear;
            }, () => {
                infoBG.gameObject.SetActive(false);
            });
            infoBanner.Animate(0.15f, () =>
            {
                infoBanner.scale = 0;
            }, null);
        }
    }
    private void SetButtonsColor(InputType type)
    {
        for(int i = 0; i < inputButtons.Length; i++)
        {
            if (inputButtons[i].type != type)
                inputButtons[i].image.sprite = normalBG;
            else
                inputButtons[i].image.sprite = selectedBG;
        }
    }

    private void SelectControls(InputType type)
    {
        AudioManager.instance.MenuAndSettingsButtonAudio();
        PlayerGlobalSettings.Instance.ControlsType = (int)type;
        PlayerGlobalSettings.Instance.SaveToDefaultPath();
        SetButtonsColor(type);
        if (selector != null)
            selector.SetInput();
    }

    /// <summary>
    /// Picks the listener from the current IsOn: a button that is off gets a listener that turns it
    /// on, and the reverse. SetSetting calls back here after each flip, so the next click toggles
    /// again.
    /// </summary>
    void SetButton(SettingButton but)
    {
        but.SetSprite();
        UnityEngine.Events.UnityAction action = null;
        if (!but.IsOn)
        {
            action = () =>
            {
                SetSetting(but, true);
            };
        }
        else
        {
            action = () =>
            {
                SetSetting(but, false);
            };
        }
        but.AddListener(action);
    }

    /// <summary>
    /// For music, IsOn true calls TurnOffMusic, and false calls TurnOnMusic and also TurnSoundOn
    /// when the stored Sound setting is on. The sound toggle calls TurnSoundOn only when set to
    /// false, and vibration calls it whenever Sound is on.
    /// </summary>
    void SetSetting(SettingButton but, bool isOn)
    {
        but.IsOn = isOn;
        SetButton(but);
        if (but.type == SettingType.music)
        {
            if (isOn)
                AudioManager.instance.TurnOffMusic();
            else
            {
                AudioManager.instance.TurnOnMusic();
                if (PlayerGlobalSettings.Instance.Sound)
                    AudioManager.instance.TurnSoundOn();
            }
        }
        else if (but.type == SettingType.sound)
        {
            if (!isOn)
                AudioManager.instance.TurnSoundOn();
        }
        else if (but.type == SettingType.vibration && PlayerGlobalSettings.Instance.Sound)
        {
            AudioManager.instance.TurnSoundOn();
        }
    }

    private void Flee()
    {
        AudioManager.instance.Click();
        Action action = () => {
            _Flee();
        };
        // _Flee runs only through the ad callback, so if AdsModel.Instance is null nothing
        // happens.
        AdsModel.Instance?.ShowUnityFleeVideo(action);//ads
    }

    private void _Flee()
    {
        // Resets timeScale to 1 before leaving, so the next scene does not start paused or slowed.
        Time.timeScale = 1;
        FindObjectOfType<EnergyHandler>().SetFleeEnergy();
        if (PlayerGlobalSettings.Instance.isFromPvp)
        {
            AnalyticsModuleManager.instance?.devToDev.LogDrop(true);
            // In PvP while connected, this only disconnects; the fade back to the menu is not
            // called here.
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
            }
            else
            {
                FindObjectOfType<ResultsHandler>().FaderToMenu(true);
            }
        }
        else
        {
            AnalyticsModuleManager.instance?.devToDev.LogDrop(false);
            FindObjectOfType<ResultsHandler>().FaderToMenu(true);
        }
    }

    public void DrawMenu()
    {
        foreach(SettingButton sb in buttons)
        {
            SetButton(sb);
        }
        // Flee is shown in any scene other than Menu or a scene whose name starts with Tutorial.
        if (SceneManager.GetActiveScene().name != "Menu" && !SceneManager.GetActiveScene().name.StartsWith("Tutorial"))
        {
            flee.gameObject.SetActive(true);
            ShowRestoreButton(false);
        }
        else
        {
            flee.gameObject.SetActive(false);
            ShowRestoreButton(true);
        }
        SetButtonsColor((InputType)PlayerGlobalSettings.Instance.ControlsType);
    }
}
