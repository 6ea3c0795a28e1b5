/*
 * Binds one settings button to the vibration, music or sound flag in the global player settings
 * and shows an on or off sprite to match. IsOn reads and writes the matching flag. Every write
 * saves the settings to the default path, even when the type matches no flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SettingButton
{
	public SettingType type;

	public Button button;

	public Image image;

	public Sprite onSprite;

	public Sprite offSprite;

	internal bool IsOn
	{
		get
		{
			if (type == SettingType.vibration)
			{
				return PlayerGlobalSettings.Instance.Vibro;
			}
			if (type == SettingType.music)
			{
				return PlayerGlobalSettings.Instance.Music;
			}
			if (type == SettingType.sound)
			{
				return PlayerGlobalSettings.Instance.Sound;
			}
			// A type other than vibration, music or sound always reads as off.
			return false;
		}
		set
		{
			if (type == SettingType.vibration)
			{
				PlayerGlobalSettings.Instance.Vibro = value;
			}
			else if (type == SettingType.music)
			{
				PlayerGlobalSettings.Instance.Music = value;
			}
			else if (type == SettingType.sound)
			{
				PlayerGlobalSettings.Instance.Sound = value;
			}
			PlayerGlobalSettings.Instance.SaveToDefaultPath();
		}
	}

	internal void SetSprite()
	{
		if (IsOn)
		{
			image.sprite = onSprite;
		}
		else
		{
			image.sprite = offSprite;
		}
	}

	internal void AddListener(UnityEngine.Events.UnityAction callback)
	{
		// Clearing runtime listeners first means that repeated calls leave only the latest click
		// handler instead of stacking them.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(callback);
	}
}
