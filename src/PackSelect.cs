/*
 * Runs a panel of four level packs that can each be bought with coins or souls and then selected.
 * Start and every ShowPanel rebuild each pack's buttons from
 * PlayerGlobalSettings.Instance.OpenedPacks, the only record of ownership here. Buying adds the
 * pack's type to that list, plays the coin or soul animation with a negative amount and switches
 * the pack to its owned layout. Selecting saves PlayerGlobalSettings and puts the chosen pack's
 * sprite on the shared selectButton. The panel opens and closes by animating its scale between 0
 * and 1, with a blocker shown while it is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PackSelect : MonoBehaviour
{


  public GameObject blocker;
  public float scaleTime;
  public SLayout selectPanel;

  public Button selectButton;

  public ButtonSetup asia;
  public ButtonSetup city;
  public ButtonSetup fantasy;
  public ButtonSetup space;


  /// <summary>
  /// The four packs in a fixed order, so every refresh and close treats each pack the same way;
  /// built in Start.
  /// </summary>
  List<ButtonSetup> butList;
  GameSettingsMenu gameSettingsMenu;
  void Start()
  {
    gameSettingsMenu = FindObjectOfType<GameSettingsMenu>();
    butList = new List<ButtonSetup>();
    butList.Add(asia);
    butList.Add(city);
    butList.Add(fantasy);
    butList.Add(space);
    foreach (ButtonSetup item in butList)
    {
      SetStartButtonState(item);
    }


    // Starts collapsed and hidden, so the first ShowPanel grows it from zero.
    selectPanel.scale = 0;
    selectPanel.gameObject.SetActive(false);
  }

  private void SetStartButtonState(ButtonSetup buttons)
  {
    SetPrice(buttons.buyCoinsButton.gameObject, buttons.coinsPrice);
    SetPrice(buttons.buySoulsButton.gameObject, buttons.soulsPrice);
    // Owned packs hide both buy buttons and bind select. Unowned packs hide select and selected and
    // rebind the buy handlers.
    if (PlayerGlobalSettings.Instance.OpenedPacks.Contains((int)buttons.type))
    {
      buttons.buttonImage.sprite = buttons.openSprite;
      buttons.buyCoinsButton.gameObject.SetActive(false);
      buttons.buySoulsButton.gameObject.SetActive(false);
      buttons.selectButton.gameObject.SetActive(true);
      // This runs on every ShowPanel, so clearing first keeps exactly one handler per button; the
      // lambda captures this pack's setup.
      buttons.selectButton.onClick.RemoveAllListeners();
      buttons.selectButton.onClick.AddListener(() => SetSelectButton(buttons));
    }
    else
    {
      buttons.buttonImage.sprite = buttons.closedSprite;
      buttons.buyCoinsButton.gameObject.SetActive(true);
      buttons.buySoulsButton.gameObject.SetActive(true);


      buttons.selectButton.gameObject.SetActive(false);
      buttons.selectedText.gameObject.SetActive(false);
      // Both buy buttons are rebound on every refresh, for the same reason as the select button.
      buttons.buyCoinsButton.onClick.RemoveAllListeners();
      buttons.buyCoinsButton.onClick.AddListener(() => BuyCoins(buttons));
      buttons.buySoulsButton.onClick.RemoveAllListeners();
      buttons.buySoulsButton.onClick.AddListener(() => BuySouls(buttons));

    }
  }

  /// <summary>
  /// Expects a Text component among the button's children; found also while an owned pack's button
  /// is hidden.
  /// </summary>
  private void SetPrice(GameObject go, int price)
  {
    go.GetComponentInChildren<Text>(true).text = price.ToString();
  }

  public void ShowPanel()
  {
    if (gameSettingsMenu != null) 
      gameSettingsMenu.HideButtons();

    AudioManager.instance.Click();
    blocker.SetActive(true);
    selectPanel.gameObject.SetActive(true);
    // The delegate sets the target scale to 1 for the opening animation.
    selectPanel.Animate(scaleTime, delegate
    {
      selectPanel.scale = 1;
    });
    // Refreshed on each open so the buttons follow the current OpenedPacks.
    foreach (ButtonSetup item in butList)
    {
      SetStartButtonState(item);
    }
  }


  public void ClosePanel()
  {
    if (gameSettingsMenu != null)
      gameSettingsMenu.ShowButtons();
    AudioManager.instance.BackButton();
    // The second delegate deactivates panel and blocker after the scale goes to 0.
    selectPanel.Animate(scaleTime, delegate
    {
      selectPanel.scale = 0;
    },
    delegate
    {
      selectPanel.gameObject.SetActive(false);
      blocker.SetActive(false);
    });
    foreach (ButtonSetup item in butList)
    {
      // Stops the purchase animation and particles on every pack so none carry over to the next
      // open.
      item.anim.enabled = false;
      item.particles.SetActive(false);
    }
  }

  private void BuyCoins(ButtonSetup buttons)
  {
    AudioManager.instance.Click();
    // Buys only when the balance covers the price; otherwise just the click plays. Points 500 and
    // price 300 open the pack and animate -300.
    if (PlayerGlobalSettings.Instance.Points >= buttons.coinsPrice)
    {
      PlayerGlobalSettings.Instance.OpenedPacks.Add((int)buttons.type);
      FindObjectOfType<CoinsHandler>().AddCoinsAnimation(-buttons.coinsPrice, true);
      ChangeButtons(buttons);
    }
  }

  private void BuySouls(ButtonSetup buttons)
  {
    AudioManager.instance.Click();
    if (PlayerGlobalSettings.Instance.Souls >= buttons.soulsPrice)
    {
      PlayerGlobalSettings.Instance.OpenedPacks.Add((int)buttons.type);
      FindObjectOfType<SoulsHandler>().AddSoulsAnimation(-buttons.soulsPrice, true);
      ChangeButtons(buttons);
    }
  }
  private void ChangeButtons(ButtonSetup buttons)
  {
    buttons.anim.enabled = true;
    buttons.buttonImage.sprite = buttons.openSprite;
    buttons.buyCoinsButton.gameObject.SetActive(false);
    buttons.buySoulsButton.gameObject.SetActive(false);
    buttons.selectButton.gameObject.SetActive(true);
    // Removed before adding, so buying again does not stack handlers on selectButton.
    buttons.selectButton.onClick.RemoveAllListeners();
    buttons.selectButton.onClick.AddListener(() => SetSelectButton(buttons));
  }


  private void SetSelectButton(ButtonSetup buttons)
  {
    AudioManager.instance.Click();
    // Persists settings, which include OpenedPacks, when a pack is chosen.
    PlayerGlobalSettings.Instance.SaveToDefaultPath();
    SetButtonImage(buttons.type);
    UpdateSelected();
  }

  private void UpdateSelected()
  {
  }

  // Called when selected button is pressed
  private void SetButtonImage(LevelPackType packType, bool start = false)
  {
    if(selectButton != null)
    {
      if(start == false)
        AudioManager.instance.Select();
      // A type not listed leaves the current sprite; the start flag only silences the select
      // sound.
      switch (packType)
      {
        case LevelPackType.Asia:
          selectButton.image.sprite = asia.selectButtonSprite;
          break;
        case LevelPackType.City:
          selectButton.image.sprite = city.selectButtonSprite;
          break;
        case LevelPackType.Fantasy:
          selectButton.image.sprite = fantasy.selectButtonSprite;
          break;
        case LevelPackType.Space:
          selectButton.image.sprite = space.selectButtonSprite;
          break;
        default:
          break;
      }
    }
  }

  private void OnDisable()
  {
    // Cancels an opening or closing animation still running when the object is disabled.
    if (selectPanel.isAnimating)
      selectPanel.CancelAnimations();
  }
}
