/*
 * Drives one limited-time pack offer of the given PackType, using PackTime's countdown and
 * PackSaveAsset's stored first-show time and purchase flags. ShowButton opens the offer and
 * records its start on the first show. ShowBanner resumes the countdown only while the stored
 * offer is still within its lifetime. When the countdown ends, HideCallBack hides button, panel
 * and banner and invokes the static onBuyPack.
 */
using Server.Time;
using UnityEngine;
using UnityEngine.UI;

public class Pack : PackTime
{
  [SerializeField] PackType type;
  [SerializeField] internal GameObject panel;
  [SerializeField] internal Button packButton;
  [SerializeField] internal GameObject banner;
  PackSaveAsset saveAssetEditor = new PackSaveAsset();

  internal static OnBuyPack onBuyPack;

  void Start()
  {
    // If user loggin again and pack time is not out.
    if (saveAssetEditor.IsShowed(type) && saveAssetEditor.IsHaveTime(type, GetTimeAsset().GetLifeTime()))
      isWaiting = true;
  }

  internal virtual void ShowButton()
  {
    Abort();
    panel.SetActive(true);
    saveAssetEditor.SavePackTime(type);
    OnPackShow(saveAssetEditor.GetPackStarterTime(type), HideCallBack);
  }

  internal void ShowBanner()
  {
    AudioManager.instance?.Click();

    if (saveAssetEditor.IsShowed(type) && saveAssetEditor.IsHaveTime(type, GetTimeAsset().GetLifeTime()))
    {
      // SavePackTime writes nothing here, since it only records a pack not yet shown.
      saveAssetEditor.SavePackTime(type);
      OnPackShow(saveAssetEditor.GetPackStarterTime(type), HideCallBack);
    }
  }

  internal void SavePackTimeForCustomNeeds()
  {
    saveAssetEditor.SavePackTime(type);
  }

  internal virtual void SetupButton(bool isButtonOn)
  {
    if (isButtonOn)
      packButton.gameObject.SetActive(true);
    else
    {
      packButton.onClick.RemoveAllListeners();
      packButton.gameObject.SetActive(false);
    }
  }

  internal virtual void HideCallBack()
  {
    SetupButton(false);
    panel.gameObject.SetActive(false);
    banner.SetActive(false);
    OnBuyPack();
  }

  internal virtual void HideButton()
  {
    SetupButton(false);
    panel.gameObject.SetActive(false);
  }

  internal virtual bool IsPackAvalable()
  {
    // Available means shown at least once, countdown still running, and not bought.
    return saveAssetEditor.IsShowed(type) && isWaiting && !saveAssetEditor.Purchased(type);
  }

  internal void OnBuyPack()
  {
    onBuyPack?.Invoke();
  }

  internal override void Abort()
  {
    base.Abort();
    HideButton();
  }

  public virtual void CheckInternet()
  {
    if(Application.internetReachability == NetworkReachability.NotReachable)
    {
      HideCallBack();
      FindObjectOfType<GameSettingsMenu>()?.OpenNoInternet();
    }
  }
}
