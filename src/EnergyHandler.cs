/*
 * Tracks and shows the player's energy in PlayerGlobalSettings, refilling it by PlayFab server
 * time. TimeEnergy marks the start of the current refill period. Each full minutesToAddEnergy
 * period adds one point, up to 5, and TimeEnergy is set to DateTime.MaxValue while energy is at 5.
 * At start, the component can catch up every period missed since TimeEnergy. Each frame it can
 * show a countdown and, when that countdown ends, fetch server time to add a point. Rewards can
 * raise energy above 5, and fleeing spends a point, restarting the period when energy falls to 4.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class EnergyHandler : MonoBehaviour
{
	public GameObject noInternet;

	public Text[] currentEnergy;

	public Text timeToEnergy;

	/// <summary>
	/// Set while an update is running; SetTimeToEnergy shows 00:00 during that time.
	/// </summary>
	private bool updating;

	public ParticleSystem energyAddEffect;

	public bool checkOnStart;

	public bool onUpdate;

	/// <summary>
	/// Ensures only one server time request per countdown expiry; it clears once the countdown is
	/// positive again.
	/// </summary>
	private bool updatingEnergy;

	private BuyCoinsEnergy energyMenu;

	/// <summary>
	/// Default period in minutes, replaced in Start by the game settings value.
	/// </summary>
	private float minutesToAddEnergy = 5f;

	private void Start()
	{
		energyMenu = UnityEngine.Object.FindObjectOfType<BuyCoinsEnergy>();
		minutesToAddEnergy = GlobalController.instance.gameSettings.energyCheckTime;
		if (checkOnStart)
		{
			UpdateEnergyTillNow(false);
		}
		UpdateCurrentEnergy();
	}

	private void OnGetTimeSuccess(GetTimeResult result)
	{
		// Server time is converted to local time so it can be compared with TimeEnergy, which the
		// countdown measures against DateTime.Now.
		DateTime now = result.Time.ToLocalTime();
		UpdateEnergy(now, playSound: true);
		noInternet.SetActive(false);
	}

	private void OnGetTimeFail(PlayFabError error)
	{
		noInternet.SetActive(true);
	}

	private void OnGetTimeEnergySuccess(GetTimeResult result)
	{
		PlayerGlobalSettings.Instance.TimeEnergy = result.Time.ToLocalTime();
		noInternet.SetActive(false);
	}

	/// <summary>
	/// On failure, the period restarts from the device clock instead.
	/// </summary>
	private void OnGetTimeEnergyFail(PlayFabError error)
	{
		PlayerGlobalSettings.Instance.TimeEnergy = DateTime.Now;
		noInternet.SetActive(true);
	}

	private void UpdateEnergy(DateTime now, bool playSound)
	{
		// When the client is not logged in, nothing changes and nothing is saved.
		if (!PlayFabClientAPI.IsClientLoggedIn())
		{
			return;
		}
		updating = true;
		TimeSpan timeSpan = now - PlayerGlobalSettings.Instance.TimeEnergy;
		// Accepts elapsed time up to 0.3 minutes short of the period, so with a 5-minute period,
		// 4.7 minutes is enough.
		if (PlayerGlobalSettings.Instance.Energy < 5 && timeSpan.TotalMinutes >= minutesToAddEnergy - 0.3f)
		{
			PlayerGlobalSettings.Instance.Energy++;
			UpdateCurrentEnergy();
			if (PlayerGlobalSettings.Instance.Energy > 5)
			{
				PlayerGlobalSettings.Instance.Energy = 5;
			}
			if (playSound)
			{
				AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addEnergy);
			}
			// TimeEnergy moves forward by exactly one period rather than to now, so leftover time
			// carries over. Example: TimeEnergy 10:00, now 10:07, period 5 gives +1 energy and
			// TimeEnergy 10:05, with the next point due at 10:10.
			PlayerGlobalSettings.Instance.TimeEnergy = PlayerGlobalSettings.Instance.TimeEnergy.AddMinutes(minutesToAddEnergy);
		}
		else if (PlayerGlobalSettings.Instance.Energy >= 5)
		{
			// With TimeEnergy at MaxValue, the elapsed span is negative, so no refill happens
			// until a later step resets TimeEnergy.
			PlayerGlobalSettings.Instance.TimeEnergy = DateTime.MaxValue;
			energyMenu?.SetAllButtons();
		}
		PlayerGlobalSettings.Instance.SaveToDefaultPath();
		updating = false;
	}

	public void UpdateEnergyTillTime(DateTime dt)
	{
		if (PlayFabClientAPI.IsClientLoggedIn())
		{
			updating = true;
			// Repeats while at least one full period remains. Each step either advances TimeEnergy
			// by a period or sets it to MaxValue, which ends the loop. Example: 17 minutes
			// elapsed, period 5, energy 2 gives three points with 2 minutes carried over.
			for (TimeSpan timeSpan = dt - PlayerGlobalSettings.Instance.TimeEnergy; timeSpan.TotalMinutes >= minutesToAddEnergy; timeSpan = dt - PlayerGlobalSettings.Instance.TimeEnergy)
			{
				UpdateEnergy(dt, playSound: false);
			}
			// At the cap after catching up, the timer stops.
			if (PlayerGlobalSettings.Instance.Energy >= 5)
			{
				PlayerGlobalSettings.Instance.TimeEnergy = DateTime.MaxValue;
				PlayerGlobalSettings.Instance.SaveToDefaultPath();
			}
			updating = false;
		}
	}

	internal void UpdateCurrentEnergy()
	{
		if (currentEnergy.Length != 0)
		{
			foreach (Text text in currentEnergy)
			{
				text.text = PlayerGlobalSettings.Instance.Energy.ToString();
			}
		}
	}

	private void SetTimeToEnergy()
	{
		if (!PlayFabClientAPI.IsClientLoggedIn() || PlayerGlobalSettings.Instance == null)
		{
			return;
		}
		if (PlayerGlobalSettings.Instance.Energy >= 5 || updating)
		{
			if (timeToEnergy != null && timeToEnergy.text != "00:00")
			{
				timeToEnergy.text = "00:00";
			}
			return;
		}
		// Remaining time is the period minus the time elapsed since TimeEnergy; with a 5-minute
		// period and 3:20 elapsed, this gives 1:40.
		TimeSpan timeSpan = TimeSpan.FromMinutes(minutesToAddEnergy) - (DateTime.Now - PlayerGlobalSettings.Instance.TimeEnergy);
		if (timeSpan.TotalSeconds <= 0.0)
		{
			// When the countdown reaches zero, a single GetTime request goes out. Its success path
			// calls UpdateEnergy, which advances TimeEnergy, makes the remaining time positive
			// again and so clears the flag.
			if (!updatingEnergy)
			{
				UpdateEnergyWithPlayfab();
				updatingEnergy = true;
			}
		}
		else if (updatingEnergy)
		{
			updatingEnergy = false;
		}
		if (timeToEnergy != null)
		{
			// Shows minutes and seconds as mm:ss, for example 01:40, or 00:00 once time has run
			// out.
			timeToEnergy.text = (!(timeSpan.TotalSeconds > 0.0)) ? "00:00" : $"{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
		}
	}

	private void Update()
	{
		if (onUpdate)
		{
			SetTimeToEnergy();
		}
	}

	/// <summary>
	/// No cap is applied here, so energy can go above 5.
	/// </summary>
	public void AddEnergyRouletteAndDaily(int amount)
	{
		PlayerGlobalSettings.Instance.Energy += amount;
		PlayerGlobalSettings.Instance.SaveToDefaultPath();
		PlayEffect();
		AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addEnergy);
		UpdateCurrentEnergy();
	}

	/// <summary>
	/// Only adds energy when it is below 8 and clamps the result there; energy 6 plus 5 gives 8.
	/// </summary>
	public void AddEnergyFixed(int amount)
	{
		if (PlayerGlobalSettings.Instance.Energy < 8)
		{
			PlayerGlobalSettings.Instance.Energy += amount;
			if (PlayerGlobalSettings.Instance.Energy > 8)
			{
				PlayerGlobalSettings.Instance.Energy = 8;
			}
			PlayEffect();
			PlayerGlobalSettings.Instance.SaveToDefaultPath();
			AudioManager.instance.PlayOneShotUiMixer(AudioManager.instance.audioFiles.addEnergy);
			UpdateCurrentEnergy();
		}
	}

	/// <summary>
	/// A playing effect is stopped first so that Play restarts it from the beginning.
	/// </summary>
	internal void PlayEffect()
	{
		if (energyAddEffect != null)
		{
			if (energyAddEffect.isPlaying)
			{
				energyAddEffect.Stop();
			}
			energyAddEffect.Play();
		}
	}

	/// <summary>
	/// Clears Premium once server time reaches PremiumTime.
	/// </summary>
	private void CheckPremium(DateTime time)
	{
		if (time >= PlayerGlobalSettings.Instance.PremiumTime)
		{
			PlayerGlobalSettings.Instance.Premium = false;
			PlayerGlobalSettings.Instance.SaveToDefaultPath();
		}
	}

	private void UpdateEnergyWithPlayfab()
	{
		PlayFabClientAPI.GetTime(new GetTimeRequest(), OnGetTimeSuccess, OnGetTimeFail);
	}

	/// <summary>
	/// Catches up energy and checks premium expiry against server time; updateDaily also records
	/// that time as the daily quest load time. On failure, only the no-internet notice is shown.
	/// </summary>
	internal void UpdateEnergyTillNow(bool updateDaily)
	{
		Action<GetTimeResult> onGetTimeSuccess = delegate(GetTimeResult result)
		{
			DateTime now = result.Time.ToLocalTime();
			UpdateEnergyTillTime(now);
			CheckPremium(now);
			if (updateDaily)
			{
				DailyQuestData.Instance.ThisLoadTime = now;
			}
		};
		Action<PlayFabError> onGetTimeFail = delegate
		{
			noInternet.SetActive(true);
		};
		PlayFabClientAPI.GetTime(new GetTimeRequest(), onGetTimeSuccess, onGetTimeFail);
	}

	/// <summary>
	/// Premium players lose no energy.
	/// </summary>
	internal void SetFleeEnergy()
	{
		if (!PlayerGlobalSettings.Instance.Premium)
		{
			PlayerGlobalSettings.Instance.Energy--;
			// Dropping from 5 to 4 restarts the refill period from server time, since TimeEnergy
			// was MaxValue; at lower values the running period continues. The save below happens
			// before the server time arrives.
			if (PlayerGlobalSettings.Instance.Energy == 4)
			{
				SetTimeEnergy();
			}
			PlayerGlobalSettings.Instance.SaveToDefaultPath();
		}
	}

	internal void SetTimeEnergy()
	{
		PlayFabClientAPI.GetTime(new GetTimeRequest(), OnGetTimeEnergySuccess, OnGetTimeEnergyFail);
	}
}
