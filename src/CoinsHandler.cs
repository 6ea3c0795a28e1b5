/*
 * Changes the player's stored coin count and the coin label, either at once or with a counting
 * animation, but only if the balance would not drop below zero. Both paths save the new total
 * first, report the change to analytics, quest and stat counters, and play an add or remove sound.
 * A refused change opens the bank banner and plays a no-coins sound instead. The label follows the
 * stored total, so disabling snaps it back to that value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoinsHandler : MonoBehaviour 
{
	private float addCoinsTime;
	public Text coinsText;
	public ParticleSystem plateAddCoinsEffect;

	void Start()
	{
		// Read once here; it sets both the counting duration and the plate effect delay.
		addCoinsTime = GlobalController.instance.gameSettings.coinAnimationTime;
		SetCoinsText ();
	}

    #region Old AddCoins method and her child
    /// <summary>
    /// Производит смену монет на нужное количество с анимацией по времени
    /// </summary>
    /// <param name="coinsToAdd">Целое число монет, большее или меньшее текущего</param>
    public void AddCoinsAnimation(int coinsToAdd, bool setAnalytic = true)
    {
        // Stopping first cuts off any running count, so the new one starts from the already saved
        // total.
        StopAllCoroutines();
        StartCoroutine(_AddCoinsAnimation(coinsToAdd, setAnalytic));
		if (coinsToAdd > 0)
		{
			StartCoroutine(_PlayCoinsAnimationDelay());
		}
    }
    IEnumerator _PlayCoinsAnimationDelay()
    {
		// The plate effect starts a quarter of the way into the count, e.g. 0.25 s into a 1 s
		// animation.
		yield return new WaitForSeconds(addCoinsTime/4f);
		if (plateAddCoinsEffect != null)
		{
			plateAddCoinsEffect.Play();
		}
    }

    IEnumerator _AddCoinsAnimation(int coinsAdd, bool setAnalytic = true)
    {
        int thisNum = PlayerGlobalSettings.Instance.Points;
        int endNum = thisNum + coinsAdd;

        if (endNum >= 0) 
		{
			SetCoinsStatistic(coinsAdd, setAnalytic);

            if (coinsAdd > 0)
            {
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addCoins);
            }
            else if (coinsAdd < 0)
            {
                AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.removeCoins);
            }
            // устанавливаем количество монет в локальное значений
            PlayerGlobalSettings.Instance.Points = endNum;
            PlayerGlobalSettings.Instance.SaveToDefaultPath();
            // Вычисляем количество частей анимации для каждого кадра


            float percent = 0f;

            // The total is already saved, so an interrupted count loses nothing. Unscaled time
            // keeps the count running while timeScale is 0. Example: 100 to 150 over 1 s shows 125
            // halfway; the last frame can overshoot, e.g. percent 1.02 shows 151.
            while (percent < 1f)
            {
                percent += Time.unscaledDeltaTime / addCoinsTime;

                coinsText.text = (thisNum + (endNum - thisNum) * percent).ToString("0");

                yield return null;
            }
            // выравнивание текста в случае смещения округления дробей
            SetCoinsText();
        }
        else
        {
            MiniBank.instance?.OpenBanner();
            AudioManager.instance.NoCoins();
            MonoDebug.Log("not enough coins", true);
        }

    }

    /// <summary>
    /// Производит смену монет на нужное количество без анимации
    /// </summary>
    /// <param name="coinsToAdd">Целое число монет, большее или меньшее текущего</param>
    public void AddCoins(int coinsToAdd, bool playEffect = true, bool setAnalytic = true)
    {
        // Same balance rule as the animated path: 20 coins with -30 is refused and nothing
        // changes.
        if (PlayerGlobalSettings.Instance.Points + coinsToAdd >= 0)
        {
			SetCoinsStatistic(coinsToAdd, setAnalytic);
			PlayerGlobalSettings.Instance.Points += coinsToAdd;
			PlayerGlobalSettings.Instance.SaveToDefaultPath();


			SetCoinsText ();
			if (plateAddCoinsEffect != null && playEffect) 
			{
				plateAddCoinsEffect.Play ();
			}


			if (coinsToAdd > 0) 
			{
				AudioManager.instance.PlayOneShotUiMixer (AudioManager.instance.audioFiles.addCoins);
			}
			else if (coinsToAdd < 0) 
			{
				AudioManager.instance.PlayOneShotUiMixer (AudioManager.instance.audioFiles.removeCoins);
			}
        }
        else
        {
            AudioManager.instance.NoCoins();
            MiniBank.instance?.OpenBanner();
            MonoDebug.Log("not enough coins", true);
        }
    }
    #endregion

    public void SetCoinsText()
    {
        if ((PlayerGlobalSettings.Instance !=null)&&(coinsText!=null))
        {
            coinsText.text = PlayerGlobalSettings.Instance.Points.ToString();
        }
    }
	private void SetCoinsStatistic(int coinsToAdd, bool setAnalytic)
	{
		if (setAnalytic)
		{
			AnalyticsModuleManager.instance?.devToDev.IncrementCoins(coinsToAdd);
		}
		// Zero falls into the spending branch and records 0; -30 records 30 spent.
		if (coinsToAdd > 0)
		{
			PlayFabStats.instance.IncrementLocalStat(StatName.coinsGot, coinsToAdd, true);
			DailyQuestData.Instance.AddStatistic(DailyStatName.coinsGot, coinsToAdd);
			PlayFabStats.instance.ShowNewAchievements();
		}
		else
		{
			DailyQuestData.Instance.AddStatistic(DailyStatName.spendCoins, Mathf.Abs(coinsToAdd));
		}
	}

    private void OnDisable()
    {
        // Without this, a count stopped midway would leave the label on an in-between number.
        StopAllCoroutines();
        SetCoinsText();
	}
}
