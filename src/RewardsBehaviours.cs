/*
 * Toggles reward-related menu UI, namely the loading image, the roulette timer image and the
 * starter or master pack offers. It also loads the daily-gift and roulette-time assets that are
 * kept as JSON files. When packs are switched on, the roulette timer is shown only if neither the
 * starter nor the master pack applies. When they are switched off, the timer is hidden in every
 * branch.
 */
using System;
using System.IO;
using DailyReward;
using GiftsTransitions;
using UnityEngine;
using UnityEngine.UI;

public class RewardsBehaviours : MonoBehaviour
{
	public MenuButtons menuButtons;

	public Image loadingImage;

	public RouletteUITimer rouletteTimer;

	private DailyGiftSave dailyAsset;

	private RoulletteTimeAsset rouletteAsset;

	public PackTransition packTransition;

	public void SwitchDailyButton(bool isOn)
	{
	}

	public void SwitchRouletteButton(bool isOn)
	{
	}

	public void SwitchRouletteTimer(bool isOn)
	{
		rouletteTimer.img.gameObject.SetActive(isOn);
	}

	public void SwitchLoadingImage(bool isOn)
	{
		loadingImage.gameObject.SetActive(isOn);
	}

	/// <summary>
	/// Starter is checked before master. If both report true, only the starter pack is shown or
	/// hidden.
	/// </summary>
	public void SwitchPack(bool isOn)
	{
		if (isOn)
		{
			if (packTransition.IsStarter())
			{
				packTransition.ShowStarter();
				SwitchRouletteTimer(isOn: false);
			}
			else if (packTransition.IsMaster())
			{
				packTransition.ShowMaster();
				SwitchRouletteTimer(isOn: false);
			}
			else
			{
				SwitchRouletteTimer(isOn: true);
			}
		}
		else if (packTransition.IsStarter())
		{
			packTransition.HideStarter();
			SwitchRouletteTimer(isOn: false);
		}
		else if (packTransition.IsMaster())
		{
			packTransition.HideMaster();
			SwitchRouletteTimer(isOn: false);
		}
		else
		{
			SwitchRouletteTimer(isOn: false);
		}
	}

	private void CreateAssetDaily()
	{
		dailyAsset = ScriptableObject.CreateInstance<DailyGiftSave>();
		dailyAsset.name = "LastDailyRewardGiftAsset";
		// HideAndDontSave keeps this runtime instance out of the hierarchy and out of scene
		// saving, and Unity does not unload it on its own.
		dailyAsset.hideFlags = HideFlags.HideAndDontSave;
		// If no file exists yet, one is written from the fresh instance first, so the load that
		// follows always has a file to read. The loaded result then replaces the field.
		if (!File.Exists(DailyReward.Paths.DailyGift() + dailyAsset.name + ".json"))
		{
			dailyAsset = DailyReward.SaveAndLoad.SaveGiftScript(dailyAsset);
		}
		dailyAsset = DailyReward.SaveAndLoad.LoadGiftScript(dailyAsset);
	}

	private void CreateAssetRoulette()
	{
		rouletteAsset = ScriptableObject.CreateInstance<RoulletteTimeAsset>();
		rouletteAsset.name = "LastRoulleteGiftAsset";
		rouletteAsset.hideFlags = HideFlags.HideAndDontSave;
		// Same first-run pattern as the daily asset: save a default file if it is absent, then
		// always load from it.
		if (!File.Exists(GiftsTransitions.Paths.RouletteTimeAssetPath() + rouletteAsset.name + ".json"))
		{
			rouletteAsset = GiftsTransitions.SaveAndLoad.SaveGiftScript(rouletteAsset);
		}
		rouletteAsset = GiftsTransitions.SaveAndLoad.LoadGiftScript(rouletteAsset);
	}

	private void SetCurrentTime(DateTime timeToSet)
	{
	}

	private void SetClickTime(DateTime time)
	{
	}

	private void SetCurrentTimeStart(DateTime timeToSet)
	{
	}

	private void SetCurrentTimeRoulette(DateTime timeToSet)
	{
	}

	internal void TimeRegistration(DateTime timeToReg)
	{
	}
}
