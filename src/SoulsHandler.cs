/*
 * Shows and changes the player's soul total, which is stored in
 * PlayerGlobalSettings.Instance.Souls. AddSoulsAnimation saves the new total at once and then
 * counts the label from the old value to the new one over soulAnimationTime unscaled seconds.
 * AddSouls makes the same change without the count. Both refuse a change that would take the total
 * below zero and play a sound to match the result. BuyForSouls takes a price and runs a callback
 * when the purchase succeeds. The setAnalytic flag decides whether analytics is told about the
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class SoulsHandler : MonoBehaviour
{
    #region var

    /// <summary>
    /// Length of the label count in seconds, copied from the game settings in Start.
    /// </summary>
    private float addSoulsTime;
    public Text soulsText;
    public ParticleSystem plateAddSoulsEffect;

    #endregion	// var

    #region services

    // инициализация переменных
    void Start()
    {
        addSoulsTime = GlobalController.instance.gameSettings.soulAnimationTime;

        SetSoulsText();
    }

    public void AddSoulsAnimation(int soulsToAdd, bool setAnalytic = true)
    {
        // Cancels any count or plate effect still running, so only the latest change animates. The
        // earlier change was already saved, so the label just jumps to the new count.
        StopAllCoroutines();

        StartCoroutine(this._AddSoulsAnimation(soulsToAdd, setAnalytic));

        if (soulsToAdd > 0)
            StartCoroutine(_PlaySoulsAnimationDelay());
    }

    IEnumerator _PlaySoulsAnimationDelay()
    {
        // Example: with a soulAnimationTime of 2, the plate effect plays 0.5 s after the call.
        yield return new WaitForSeconds(addSoulsTime / 4f);

        if (plateAddSoulsEffect != null)
            plateAddSoulsEffect.Play();
    }

    IEnumerator _AddSoulsAnimation(int soulsAdd, bool setAnalytic = true)
    {
        int thisNum = PlayerGlobalSettings.Instance.Souls;
        int endNum = thisNum + soulsAdd;

        // A spend larger than the balance is refused. For example, 50 souls and -80 gives -30, so
        // the total stays as it was and the banner opens instead.
        if (endNum >= 0)
        {
            this.SetSoulsStatistic(soulsAdd, setAnalytic);

            if (soulsAdd > 0)
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addSouls);
            else if (soulsAdd < 0)
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.removeSouls);

            // The total is saved before the count starts, so a count cut short by
            // StopAllCoroutines or OnDisable never leaves a wrong stored value.
            PlayerGlobalSettings.Instance.Souls = endNum;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();

            float percent = 0f;
            while (percent < 1f)
            {
                // Unscaled time keeps the count running when timeScale is 0. Example: counting
                // from 100 to 300 over 2 s shows 200 after 1 s.
                percent += Time.unscaledDeltaTime / this.addSoulsTime;

                // The "{0:0}" format rounds the float to a whole number for display.
                soulsText.text = string.Format("{0:0}", thisNum + (endNum - thisNum) * percent);
                yield return null;
            }
            // The last step can push percent past 1, so the exact stored total is written at the
            // end.
            SetSoulsText();
        }
        else
        {
            MiniBank.instance?.OpenBanner();
            MonoDebug.Log("not enough souls");
            AudioManager.instance.NoSouls();
        }
    }

    public void AddSouls(int soulsToAdd, bool setAnalytic = true)
    {

        // Same rule as the animated path, but a refusal only plays the not-enough sound and opens
        // no banner.
        if (PlayerGlobalSettings.Instance.Souls + soulsToAdd >= 0)
        {
            this.SetSoulsStatistic(soulsToAdd, setAnalytic);

            if (soulsToAdd > 0)
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addSouls);
            else if (soulsToAdd < 0)
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.removeSouls);
            PlayerGlobalSettings.Instance.Souls += soulsToAdd;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
            SetSoulsText();
            if (plateAddSoulsEffect != null && soulsToAdd > 0)
                plateAddSoulsEffect.Play();
        }
        else
        {
            MonoDebug.Log("not enough souls");
            AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.notEnoughSouls);
        }
    }

    public void SetSoulsText()
    {
        if (PlayerGlobalSettings.Instance != null && soulsText != null)
            soulsText.text = PlayerGlobalSettings.Instance.Souls.ToString();
    }

    internal void BuyForSouls(int priceAmount, Action callback)
    {
        // The price is checked before it is subtracted, so the balance never goes below zero. The
        // callback runs only on success, after the save, and a failed purchase only logs a
        // warning.
        if (PlayerGlobalSettings.Instance.Souls >= priceAmount)
        {
            PlayerGlobalSettings.Instance.Souls -= priceAmount;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
            callback();
            SetSoulsText();
        }
        else
        {
            MonoDebug.LogWarning("Sorry! You don't have enough Souls to buy this item!!!");
        }
    }

    private void SetSoulsStatistic(int souls, bool setAnalytic)
    {
        if (setAnalytic)
            AnalyticsModuleManager.instance?.devToDev.IncrementSouls(souls);
    }

    private void OnDisable()
    {
        // A count stopped here would leave the label partway through, so the label is reset to the
        // stored total.
        StopAllCoroutines();
        SetSoulsText();
    }

    #endregion  // services
}
